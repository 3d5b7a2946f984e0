namespace Dalmeren.Gis.Models
{
    /// <summary>
    /// An address, optionally named as a point of interest. BuildingPosition is the building
    /// itself, WaypointPosition where a vehicle stops for it.
    /// </summary>
    public class GeoPoiAddress
    {
        public string PoiName { get; set; }
        public string StreetName { get; set; }
        public string HouseNumber { get; set; }
        public string PostalCode { get; set; }
        public string CityName { get; set; }
        public string SuburbName { get; set; }
        public GeoPosition BuildingPosition { get; set; }
        public GeoPosition WaypointPosition { get; set; }
    }

    /// <summary>
    /// An address found by a search.
    /// </summary>
    public class GeoPoiAddressMatch : GeoPoiAddress
    {
    }
}
