/*
 * Thin wrapper over a Refit client built for the given base URL. Each method forwards straight to
 * the matching ITaxiAppWebService call, so routes and HTTP details live in that interface.
 */
using TaxiApp.Models;

namespace TaxiApp.Services
{
    internal class TaxiAppWebService
    {
        private ITaxiAppWebService taxiAppWebService;

        public TaxiAppWebService(string url)
        {
            taxiAppWebService = Refit.RestService.For<ITaxiAppWebService>(url);
        }


        internal System.Threading.Tasks.Task<AppValidationResponse> PostValidationApp(AppValidationRequest request)
        {
            return taxiAppWebService.PostValidationApp(request);
        }

        internal System.Threading.Tasks.Task<PoiListResponse> GetAddressPoi()
        {
            return taxiAppWebService.GetAddressPoi();
        }
    }
}
