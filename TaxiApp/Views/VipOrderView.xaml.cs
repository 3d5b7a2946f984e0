/*
 * Page whose binding context is the view model the caller passes, such as a VipOrderViewModel.
 */
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VipOrderView : BasePage
    {
        public VipOrderView(object viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
