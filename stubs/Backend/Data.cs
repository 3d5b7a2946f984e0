// Stand-in for the taxi backend, which can't be had here: the data it works from (stubs/Backend/data)
// and the address lookups (GIS) done on it.
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Extensions;
using Dalmeren.Gis.Models;
using Newtonsoft.Json;
using System.Text;
using TaxiApp.Models;

namespace Backend
{
    public class SettingsData
    {
        public string AppApiKey { get; set; }
        public string DefaultKey { get; set; }
        public string ValidationKey { get; set; }
        public string GisKey { get; set; }
        public long FlagsA { get; set; }
        public int StartPriceCents { get; set; }
        public int KmPriceCents { get; set; }
        public SettingsCompanyModel Company { get; set; }
        public SettingsOrderingModel Ordering { get; set; }
    }

    /// <summary>
    /// A street whose house numbers FirstNumber..LastNumber lie evenly from From to To.
    /// </summary>
    public class StreetData
    {
        public string StreetName { get; set; }
        public string PostalCode { get; set; }
        public string CityName { get; set; }
        public int FirstNumber { get; set; }
        public int LastNumber { get; set; }
        public GeoPosition From { get; set; }
        public GeoPosition To { get; set; }
    }

    /// <summary>
    /// A POI or a VIP customer names an address of the address data.
    /// </summary>
    public class AddressRefData
    {
        public string StreetName { get; set; }
        public string HouseNumber { get; set; }
        public string PostalCode { get; set; }
    }

    public class PoiData : AddressRefData
    {
        public long Id { get; set; }
        public string PoiName { get; set; }
    }

    public class VehicleData
    {
        public int Number { get; set; }
        public GeoPosition Position { get; set; }
    }

    public class VipData : AddressRefData
    {
        public string PhoneNumber { get; set; }
        public string CustomerName { get; set; }
        public List<AccountModel> Accounts { get; set; }
        public List<SettingsOrderingQuality> Qualities { get; set; }
        public bool RequireOrderAccount { get; set; }
        public bool EnableDestinationAddress { get; set; }
        public bool EnableNote { get; set; }
    }

    public class Data
    {
        public SettingsData Settings { get; private set; }
        public byte[] DefaultKey { get; private set; }
        public byte[] ValidationKey { get; private set; }
        public List<GeoPoiAddress> Addresses { get; } = new List<GeoPoiAddress>();
        public List<PoiModel> Pois { get; } = new List<PoiModel>();
        public List<VehicleData> Vehicles { get; private set; }
        public List<VipData> Vips { get; private set; }

        public Data(string folder)
        {
            T Read<T>(string name) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(folder, name)));

            Settings = Read<SettingsData>("settings.json");
            DefaultKey = Key(Settings.DefaultKey);
            ValidationKey = Key(Settings.ValidationKey);

            foreach (var street in Read<List<StreetData>>("addresses.json"))
            {
                for (int number = street.FirstNumber; number <= street.LastNumber; number++)
                {
                    double f = street.LastNumber > street.FirstNumber ? (double)(number - street.FirstNumber) / (street.LastNumber - street.FirstNumber) : 0;
                    var position = new GeoPosition
                    {
                        Latitude = Math.Round(street.From.Latitude + f * (street.To.Latitude - street.From.Latitude), 6),
                        Longitude = Math.Round(street.From.Longitude + f * (street.To.Longitude - street.From.Longitude), 6),
                    };
                    Addresses.Add(new GeoPoiAddress
                    {
                        StreetName = street.StreetName,
                        HouseNumber = number.ToString(),
                        PostalCode = street.PostalCode,
                        CityName = street.CityName,
                        BuildingPosition = position,
                        WaypointPosition = position,
                    });
                }
            }

            foreach (var poi in Read<List<PoiData>>("pois.json"))
            {
                var address = Find(poi) ?? throw new InvalidDataException($"POI {poi.PoiName}: unknown address");
                address.PoiName = poi.PoiName;
                Pois.Add(new PoiModel { Id = poi.Id, Address = address, SrchName = poi.PoiName });
            }

            Vehicles = Read<List<VehicleData>>("vehicles.json");
            Vips = Read<List<VipData>>("vip.json");
            foreach (var vip in Vips)
            {
                vip.PhoneNumber = Phone.Normalize(vip.PhoneNumber) ?? throw new InvalidDataException($"VIP {vip.CustomerName}: bad phone number");
                if (Find(vip) == null)
                {
                    throw new InvalidDataException($"VIP {vip.CustomerName}: unknown address");
                }
            }
        }

        private static byte[] Key(string text)
        {
            var key = Encoding.ASCII.GetBytes(text ?? "");
            return key.Length == 16 ? key : throw new InvalidDataException("Keys must be 16 ASCII characters");
        }

        public VipData Vip(string phoneNumber)
        {
            var number = Phone.Normalize(phoneNumber);
            return Vips.FirstOrDefault(v => v.PhoneNumber == number);
        }

        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private static GeoPoiAddress Copy(GeoPoiAddress a) => new GeoPoiAddress
        {
            PoiName = a.PoiName,
            StreetName = a.StreetName,
            HouseNumber = a.HouseNumber,
            PostalCode = a.PostalCode,
            CityName = a.CityName,
            SuburbName = a.SuburbName,
            BuildingPosition = a.BuildingPosition,
            WaypointPosition = a.WaypointPosition,
        };

        /// <summary>
        /// The known address with this street and house number (and postal code when given), or null.
        /// </summary>
        public GeoPoiAddress Find(AddressRefData a) => Find(a.StreetName, a.HouseNumber, a.PostalCode);

        public GeoPoiAddress Find(string streetName, string houseNumber, string postalCode)
        {
            var found = Addresses.FirstOrDefault(x => Same(x.StreetName, streetName) && Same(x.HouseNumber, houseNumber)
                && (string.IsNullOrWhiteSpace(postalCode) || Same(x.PostalCode, postalCode)));
            return found == null ? null : Copy(found);
        }

        /// <summary>
        /// A route point as the backend uses it: the known address with its positions, else the point
        /// itself when it has a usable position; null when it has neither.
        /// </summary>
        public GeoPoiAddress Resolve(GeoPoiAddress point)
        {
            if (point == null)
            {
                return null;
            }
            var known = Find(point.StreetName, point.HouseNumber, point.PostalCode);
            if (known != null)
            {
                known.PoiName = point.PoiName;
                return known;
            }
            if (!point.IsAddressTextValid())
            {
                return null;
            }
            var position = GeoPositionAdapter.ValidPosition(point.BuildingPosition) ? point.BuildingPosition : point.WaypointPosition;
            if (!GeoPositionAdapter.ValidPosition(position))
            {
                return null;
            }
            var copy = Copy(point);
            copy.BuildingPosition = position;
            copy.WaypointPosition ??= position;
            return copy;
        }

        /// <summary>
        /// The nearest address within the radius, and as alternatives the nearest address of each street
        /// within it (nearest first), so the app can offer streets, postal codes and cities.
        /// </summary>
        public VerifiedAddresses ReverseGeocode(GeoPosition position, double radiusMeters)
        {
            var near = Addresses
                .Select(a => new { Address = a, Distance = GeoPositionAdapter.GetAirDistanceMeters(position, a.BuildingPosition) })
                .Where(x => x.Distance <= radiusMeters)
                .OrderBy(x => x.Distance)
                .Select(x => x.Address)
                .ToList();
            var alternatives = near
                .GroupBy(a => (a.StreetName, a.PostalCode))
                .Select(g => Copy(g.First()))
                .ToList();
            return new VerifiedAddresses
            {
                VerificationState = near.Count > 0 ? AddressVerificationState.ValidAddress : AddressVerificationState.InvalidAddress,
                VerifiedAddress = near.Count > 0 ? Copy(near[0]) : null,
                AlternativeAddresses = alternatives,
            };
        }

        /// <summary>
        /// One match (without house number) for each street whose name starts with the text.
        /// </summary>
        public List<GeoPoiAddressMatch> Search(string text)
        {
            text = text?.Trim() ?? "";
            return Addresses
                .Where(a => text.Length > 0 && a.StreetName.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                .GroupBy(a => (a.StreetName, a.PostalCode, a.CityName))
                .Select(g => new GeoPoiAddressMatch { StreetName = g.Key.StreetName, PostalCode = g.Key.PostalCode, CityName = g.Key.CityName })
                .OrderBy(m => m.StreetName)
                .ThenBy(m => m.PostalCode)
                .ToList();
        }

        /// <summary>
        /// Valid with the full address and its positions when the street has the house number.
        /// </summary>
        public VerifiedAddresses Verify(GeoPoiAddress address)
        {
            var found = address == null ? null : Find(address.StreetName, address.HouseNumber, address.PostalCode);
            if (found != null)
            {
                found.PoiName = address.PoiName;
            }
            return new VerifiedAddresses
            {
                VerificationState = found != null ? AddressVerificationState.ValidAddress : AddressVerificationState.InvalidAddress,
                VerifiedAddress = found ?? address,
                AlternativeAddresses = new List<GeoPoiAddress>(),
            };
        }
    }

    public static class Phone
    {
        /// <summary>
        /// Digits only, without a Danish +45/0045 prefix; null unless 8 to 15 digits remain.
        /// </summary>
        public static string Normalize(string phoneNumber)
        {
            var text = (phoneNumber ?? "").Replace(" ", "").Replace("-", "");
            if (text.StartsWith("+"))
            {
                text = text.Substring(1);
            }
            if (text.Length == 0 || !text.All(char.IsAsciiDigit))
            {
                return null;
            }
            if (text.Length == 10 && text.StartsWith("45"))
            {
                text = text.Substring(2);
            }
            else if (text.Length == 12 && text.StartsWith("0045"))
            {
                text = text.Substring(4);
            }
            return text.Length >= 8 && text.Length <= 15 ? text : null;
        }
    }
}
