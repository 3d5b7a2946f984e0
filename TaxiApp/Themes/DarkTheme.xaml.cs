/*
 * Resource dictionary whose resources come from its compiled XAML, loaded by InitializeComponent
 * on construction.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Themes
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
	{
		public DarkTheme () {
			InitializeComponent ();
		}
    }
}
