/*
 * Shows a XAML page whose bindings resolve against any view model object the caller passes in.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericDialogPage : BasePage
    {
        public GenericDialogPage(object viewModel)
        {
            InitializeComponent();

            // XAML bindings read from this object, so it must expose the property names they use.
            BindingContext = viewModel;

        }
    }
}
