// Stands in for Xamarin.Essentials.AppInfo: the version is that of the app's Android head (the
// assembly of the activity given to Platform.Init), as Android reads it from the app's manifest.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString
        {
            get
            {
                var assembly = Platform.CurrentActivity?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                var version = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (string.IsNullOrEmpty(version))
                    return assembly?.GetName().Version?.ToString() ?? "1.0.0";
                int plus = version.IndexOf('+');
                return plus < 0 ? version : version.Substring(0, plus);
            }
        }
    }
}
