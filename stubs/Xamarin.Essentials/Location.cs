// Stands in for Xamarin.Essentials.Location: a position with the time it was taken and its accuracy
// in metres.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public double? Accuracy { get; set; }

        /// <summary>
        /// Only latitude and longitude are printed, unlike Xamarin.Essentials, whose text also
        /// lists altitude, accuracy, speed and timestamp.
        /// </summary>
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Latitude: {0}, Longitude: {1}", Latitude, Longitude);
    }
}
