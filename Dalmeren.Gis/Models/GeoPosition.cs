namespace Dalmeren.Gis.Models
{
    /// <summary>
    /// A WGS84 position in degrees, with the precision of the fix in meters.
    /// </summary>
    public class GeoPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double PrecisionMeters { get; set; }
    }
}
