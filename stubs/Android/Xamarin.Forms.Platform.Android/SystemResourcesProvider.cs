// Stands in for the Android platform's ISystemResourcesProvider, which every Application asks for.
// The headless phone has no system styles, so it hands out an empty dictionary.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
