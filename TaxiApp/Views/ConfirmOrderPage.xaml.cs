/*
 * Builds a page from its compiled XAML and binds it to a caller-supplied view model.
 */
using TaxiApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmOrderPage : BasePage
    {
        public ConfirmOrderPage(object viewModel)
        {
            InitializeComponent();
            // Any object is accepted, and the XAML bindings resolve against it.
            BindingContext = viewModel;
        }
    }
}
