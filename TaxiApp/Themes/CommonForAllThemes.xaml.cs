/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonForAllThemes : ResourceDictionary
    {
        public CommonForAllThemes()
        {
            // Loads the resources declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
