/*
 * Page built from compiled XAML whose binding context is whatever view model the caller passes.
 */
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchAddressPage : BasePage
    {
        public SearchAddressPage(object viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
