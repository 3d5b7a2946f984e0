// Stands in for Xamarin.Forms.Forms in Xamarin.Forms.Platform.Android: Init hands Xamarin.Forms its
// platform, here the headless phone instead of Android's renderers.
using System;
using Android.Content;
using Android.Headless;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            if (IsInitialized)
                return;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            // Xamarin.Forms' own warnings (bindings that fail, ...) go where logcat would be.
            Log.Listeners.Add(new DelegateLogListener((category, message) =>
                Console.Error.WriteLine($"[Xamarin.Forms {category}] {message}")));
            IsInitialized = true;
        }
    }
}
