/*
 * Sends an address to the GIS VerifyAddress endpoint through the shared instance. When the answer
 * is usable, it copies the building and waypoint positions back into the same address object.
 * Every failure, whether thrown or empty, comes back as an InvalidAddress result.
 */
using System;
using System.Threading.Tasks;
using Dalmeren.Gis.Models;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;

namespace TaxiApp.Services
{
    /// <summary>
    /// Verifies an address with the GIS service and, when it is valid, gives it the positions the
    /// service found.
    /// </summary>
    public class VerificationProxy
    {
        /// <summary>
        /// Created once when the type is first used; the class keeps no state, so all callers share
        /// it.
        /// </summary>
        private static VerificationProxy _Instance = new VerificationProxy();
        public static VerificationProxy Instance => _Instance;

        /// <summary>
        /// Never throws: a failed call answers InvalidAddress.
        /// </summary>
        public async Task<VerifiedAddresses> UpdateVerifiedAdressAsync(GeoPoiAddress address)
        {
            try
            {
                var backend = TaxiAppSettingsService.TaxiAppSettings?.Backend;
                // GisUrl wins over DefaultUrl, and the key is the last path segment: with GisUrl
                // null, DefaultUrl B and key K, the URL is B/api/gis/VerifyAddress/K. Missing
                // settings format as empty text, giving a URL that starts with /api.
                var url = string.Format("{0}/api/gis/VerifyAddress/{1}", backend?.GisUrl ?? backend?.DefaultUrl, backend?.GisKey);
                var result = await new ClientJson().PostAsync<VerifiedAddresses>(url, address);

                // The caller's address is changed in place, and only for a result that is neither
                // null nor InvalidAddress and that carries a verified address.
                if (result?.VerificationState != AddressVerificationState.InvalidAddress && result?.VerifiedAddress != null)
                {
                    address.BuildingPosition = result.VerifiedAddress.BuildingPosition;
                    address.WaypointPosition = result.VerifiedAddress.WaypointPosition;
                }
                // A null reply becomes InvalidAddress too.
                return result ?? new VerifiedAddresses { VerificationState = AddressVerificationState.InvalidAddress };
            }
            catch (Exception exception)
            {
                Serilog.Log.Logger.Here().Warning(exception, "VerificationProxy");
                return new VerifiedAddresses { VerificationState = AddressVerificationState.InvalidAddress };
            }
        }
    }
}
