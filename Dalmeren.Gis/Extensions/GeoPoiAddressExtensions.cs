using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Models;

namespace Dalmeren.Gis.Extensions
{
    public static class GeoPoiAddressExtensions
    {
        /// <summary>
        /// True when the address has a street, a house number and a postal code; null gives false.
        /// </summary>
        public static bool IsAddressTextValid(this GeoPoiAddress address)
        {
            return !string.IsNullOrWhiteSpace(address?.StreetName) &&
                   !string.IsNullOrWhiteSpace(address.HouseNumber) &&
                   !string.IsNullOrWhiteSpace(address.PostalCode);
        }

        /// <summary>
        /// The address as one line; with useActiveAddress only the street address in use,
        /// without the POI name.
        /// </summary>
        public static string Text(this GeoPoiAddress address, bool useActiveAddress = false)
        {
            return useActiveAddress ? AddressToStringAdapter.ToStreetString(address) : AddressToStringAdapter.ToString(address);
        }
    }
}
