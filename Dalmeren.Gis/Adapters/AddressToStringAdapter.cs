using System.Linq;
using Dalmeren.Gis.Models;

namespace Dalmeren.Gis.Adapters
{
    public class AddressToStringAdapter
    {
        /// <summary>
        /// "PoiName, StreetName HouseNumber, PostalCode CityName", leaving out the empty parts.
        /// A null address gives null.
        /// </summary>
        public static string ToString(GeoPoiAddress address)
        {
            if (address == null)
                return null;
            return JoinParts(address.PoiName, Join(address.StreetName, address.HouseNumber, " "), Join(address.PostalCode, address.CityName, " "));
        }

        /// <summary>
        /// The address without its POI name.
        /// </summary>
        public static string ToStreetString(GeoPoiAddress address)
        {
            if (address == null)
                return null;
            return JoinParts(Join(address.StreetName, address.HouseNumber, " "), Join(address.PostalCode, address.CityName, " "));
        }

        private static string Join(string a, string b, string separator) =>
            string.Join(separator, new[] { a, b }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));

        private static string JoinParts(params string[] parts) =>
            string.Join(", ", parts.Where(s => !string.IsNullOrWhiteSpace(s)));
    }
}
