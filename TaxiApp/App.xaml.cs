/*
 * Starts the application: sets an experimental theme flag, loads the XAML, sets up logging, and
 * picks dark or light resources that follow the system theme. It then roots navigation at the
 * shared main page instance.
 */
using TaxiApp.Factory;
using TaxiApp.Interfaces;
using TaxiApp.ViewModels;
using TaxiApp.Views;
using Xamarin.Forms;

namespace TaxiApp
{
    public partial class App : Application
    {
        public App(string officeId)
        {
            //list of flags: https://developer.xamarin.com/api/type/Xamarin.Forms.Device/
            Device.SetFlags(new[] {
                "AppTheme_Experimental" 
            });
            InitializeComponent();

            LoggerCreater.Create("http://seq.logs.example:15341", "SEQ_API_KEY_PLACEHOLDER");

            RequestedThemeChanged += App_RequestedThemeChanged;
            // Only dark is swapped in at launch; otherwise the resources loaded by
            // InitializeComponent stay in place.
            if (RequestedTheme == OSAppTheme.Dark) Xamarin.Forms.Application.Current.Resources = new TaxiApp.Themes.DarkTheme();

            // The root page of your application
            MainPage = new NavigationPage(Views.MainPage.Instance);

            // View models share this one navigation stack, so it is read only after MainPage has
            // been set.
            BaseViewModel.Navigation = MainPage.Navigation;
        }

        private void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // Any theme other than Light, including Unspecified, gets the dark resources.
            Current.Resources = e.RequestedTheme != OSAppTheme.Light ? new TaxiApp.Themes.DarkTheme() : new TaxiApp.Themes.LightTheme();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
