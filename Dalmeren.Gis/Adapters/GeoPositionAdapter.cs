using System;
using Dalmeren.Gis.Models;

namespace Dalmeren.Gis.Adapters
{
    public class GeoPositionAdapter
    {
        private const double EarthRadiusMeters = 6371000;

        /// <summary>
        /// Great-circle (haversine) distance in meters; a missing position gives 0.
        /// </summary>
        public static double GetAirDistanceMeters(GeoPosition from, GeoPosition to)
        {
            if (from == null || to == null)
                return 0;

            double dLat = ToRadians(to.Latitude - from.Latitude);
            double dLon = ToRadians(to.Longitude - from.Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(from.Latitude)) * Math.Cos(ToRadians(to.Latitude)) *
                       Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusMeters * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// A position is valid when it exists, lies within the degree ranges and is not 0,0.
        /// </summary>
        public static bool ValidPosition(GeoPosition position)
        {
            if (position == null)
                return false;
            if (position.Latitude < -90 || position.Latitude > 90 || position.Longitude < -180 || position.Longitude > 180)
                return false;
            return position.Latitude != 0 || position.Longitude != 0;
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
