/*
 * Code-behind of the POI page, bound to the shared PoisViewModel, whose tapped item outlives the
 * page. Instance reuses one page.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoisPage : BasePage
    {
        private static PoisPage _Instance;

        public static PoisPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new PoisPage();
                }
                return _Instance;
            }
        }

        public PoisPage()
        {
            InitializeComponent();
            BindingContext = PoisViewModel.Instance;
        }
    }
}
