/*
 * Computes the great-circle distance between two points given in degrees, using the haversine
 * formula with radius 6378160, and truncates the result to an int.
 */
using System;

public class GeoUtils
{
  public static int GetDistance(double pos1Latitude, double pos1Longitude, double pos2Latitude, double pos2Longitude)
  {
    pos1Latitude = (pos1Latitude * Math.PI) / 180;
    pos1Longitude = (pos1Longitude * Math.PI) / 180;
    pos2Latitude = (pos2Latitude * Math.PI) / 180;
    pos2Longitude = (pos2Longitude * Math.PI) / 180;

    double dLongitude = pos2Longitude - pos1Longitude;
    double dLat = pos2Latitude - pos1Latitude;
    // a1 is the haversine of the central angle; the atan2 below turns it into that angle in
    // radians.
    double a1 = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(pos1Latitude) * Math.Cos(pos2Latitude) * Math.Pow(Math.Sin(dLongitude / 2), 2);

    return (int)(2 * Math.Atan2(Math.Sqrt(a1), Math.Sqrt(1 - a1)) * 6378160);
  }
}
