/*
 * Code-behind of the order list page, built from compiled XAML and bound to the shared
 * OrderListViewModel. Instance keeps one page, created on first read, for reuse.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : BasePage
    {
        private static OrderListPage _Instance;

        public static OrderListPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderListPage();
                }
                return _Instance;
            }
        }

        public OrderListPage()
        {
            InitializeComponent();
            BindingContext = OrderListViewModel.Instance;
        }
    }
}
