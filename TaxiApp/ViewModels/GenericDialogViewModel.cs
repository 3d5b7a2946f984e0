/*
 * Exposes a dialog configuration object as read-only properties, reading through to it on every
 * get and yielding null, or false for visibility, when no configuration was supplied.
 */
using TaxiApp.Models;

namespace TaxiApp.ViewModels
{
    class GenericDialogViewModel : BaseViewModel
    {
        protected GenericDialogConfig genericDialogConfig;
        /// <summary>
        /// A null configuration is accepted, and the null-conditional getters then return null
        /// rather than throwing.
        /// </summary>
        public GenericDialogViewModel(GenericDialogConfig genericDialogConfig)
        {
            this.genericDialogConfig = genericDialogConfig;
        }

        public string Title { get => genericDialogConfig?.Title; }
        public string ImageFile { get => genericDialogConfig?.ImageFile; }
        public string Message { get => genericDialogConfig?.Message; }
        public string BottomLeftButtonBackgroundColor { get => genericDialogConfig?.BottomLeftButtonBackgroundColor; }
        public string BottomLeftButtonImageFile { get => genericDialogConfig?.BottomLeftButtonImageFile; }
        /// <summary>
        /// Visibility follows the button text: null text makes the lifted comparison false, and ""
        /// gives 0 &gt; 0, also false.
        /// </summary>
        public bool BottomLeftButtonVisible { get => genericDialogConfig !=null && genericDialogConfig.BottomLeftButtonText?.Length > 0; }
        public System.Windows.Input.ICommand BottomLeftButtonOnSelectedCommand { get => genericDialogConfig?.BottomLeftButtonOnSelectedCommand; }
        public string BottomLeftButtonText { get => genericDialogConfig?.BottomLeftButtonText; }
        public string BottomLeftButtonTextColor { get => genericDialogConfig?.BottomLeftButtonTextColor; }
    }
}
