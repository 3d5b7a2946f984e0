/*
 * Builds the page's compiled XAML layout, then binds it to the view model from a static property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TaxiApp.ViewModels;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainVipView : BasePage
    {
        public MainVipView()
        {
            InitializeComponent();

            // The view model is read from a static property rather than created here.
            BindingContext = MainVipViewModel.Instance;
        }
    }
}
