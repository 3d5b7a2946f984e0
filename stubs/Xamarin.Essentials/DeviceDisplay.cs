// Stands in for Xamarin.Essentials.DeviceDisplay: only the keep-screen-on switch.
using Android.Headless;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn
        {
            get => Phone.KeepScreenOn;
            set => Phone.KeepScreenOn = value;
        }
    }
}
