/*
 * Builds the page's XAML-compiled layout, then binds it to whatever view model object the caller
 * passes.
 */
using TaxiApp.Views;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancePaymentPage : BasePage
    {
        public AdvancePaymentPage(object viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
