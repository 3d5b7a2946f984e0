/*
 * Refit interface for the app backend: a POST of the validation request and a GET of the
 * points-of-interest list.
 */
using System.Threading.Tasks;
using Refit;
using TaxiApp.Models;

namespace TaxiApp.Services
{
    public interface ITaxiAppWebService
    {
        [Post("/api/app/ValidationApp")]
        Task<AppValidationResponse> PostValidationApp([Body] AppValidationRequest request);

        [Get("/api/app/AddressPoi")]
        Task<PoiListResponse> GetAddressPoi();
    }
}
