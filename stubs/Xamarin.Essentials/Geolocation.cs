// Stands in for Xamarin.Essentials.Geolocation, GeolocationRequest and GeolocationAccuracy: the
// location is the phone's simulated GPS position, or null when it has none.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Headless;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest());

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, default);

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            cancelToken.ThrowIfCancellationRequested();
            var position = Phone.GpsPosition;
            if (position == null)
                return Task.FromResult<Location>(null);
            // The request's accuracy and timeout are ignored here and Accuracy is always 5, unlike
            // Xamarin.Essentials, which asks the platform for a fix and reports its real accuracy.
            return Task.FromResult(new Location(position.Value.Latitude, position.Value.Longitude, DateTimeOffset.UtcNow)
            {
                Accuracy = 5,
            });
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
            Timeout = TimeSpan.Zero;
            DesiredAccuracy = GeolocationAccuracy.Default;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            Timeout = TimeSpan.Zero;
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Timeout = timeout;
            DesiredAccuracy = accuracy;
        }

        public TimeSpan Timeout { get; set; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }
}
