/*
 * Starts the app on Android. After the base activity is created, it initializes
 * Xamarin.Essentials, Xamarin.Forms and the user-dialog library, in that order. Only then does it
 * load the shared App with the office ID, so the app's code can use those services from its first
 * page.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace TaxiApp.Droid
{
    [Activity(Label = "TaxiApp", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// The taxi office this build of the app belongs to.
        /// </summary>
        private const string OfficeId = "VT01";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            LoadApplication(new App(OfficeId));
        }
    }
}
