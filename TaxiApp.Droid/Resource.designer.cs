#pragma warning disable 1591

namespace TaxiApp.Droid {
    
    
    /// <summary>
    ///  All application resources for the project.
    ///  This class is automatically generated.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource {
        static Resource() {
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Style {
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
