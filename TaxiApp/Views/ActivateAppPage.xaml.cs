/*
 * Exposes one lazily created activation page, bound to the shared ActivateAppViewModel instance,
 * with the navigation back button hidden.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateAppPage : BasePage
    {
        public ActivateAppPage()
        {
            InitializeComponent();
            BindingContext = ActivateAppViewModel.Instance;
            
            // Removes the navigation bar back button when this page is shown inside a
            // NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
        }


        private static ActivateAppPage _Instance;
        public static ActivateAppPage Instance
        {
            get
            {
                // The page is built on first access, and every later read returns that same page.
                if (_Instance == null)
                {
                    _Instance = new ActivateAppPage();
                }
                return _Instance;
            }
        }
    }
}
