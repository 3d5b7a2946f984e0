/*
 * Gives the app one lazily built main page whose bindings read from the shared main view model.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : BasePage
    {
        private static MainPage instance;
        public MainPage()
        {
            InitializeComponent();
            // Every page built here binds to that same view model instance.
            BindingContext = MainViewModel.Instance;
        }

        public static MainPage Instance
        {
            get
            {
                // Built on the first read and reused afterwards.
                if (instance == null)
                    instance = new MainPage();
                return instance;
            }
        }
    }
}
