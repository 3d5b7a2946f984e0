/*
 * Light-theme resource dictionary; its constructor loads the resources declared in the XAML
 * compiled with it.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Themes
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme () {
            InitializeComponent ();
        }
    }
}
