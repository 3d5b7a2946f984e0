/*
 * Code-behind of the order page, bound to the shared OrderViewModel, so the page shows whichever
 * order that instance holds. Instance reuses one page.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : BasePage
    {
        private static OrderPage _Instance;

        public static OrderPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderPage();
                }
                return _Instance;
            }
        }

        public OrderPage()
        {
            InitializeComponent();
            BindingContext = OrderViewModel.Instance;
        }
    }
}
