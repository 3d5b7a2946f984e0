// Stands in for Android.App.ActivityAttribute. On a phone the build turns it into the manifest; here
// the device reads MainLauncher to find the activity it starts.
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool Exported { get; set; }

        public bool NoHistory { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}
