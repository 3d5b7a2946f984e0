using TaxiApp.Models;
using TaxiApp.ViewModels;

namespace TaxiApp.Views
{
    /// <summary>
    /// Shown when the company settings could not be fetched; "Prøv igen" goes back to the main
    /// page, which fetches them again when it appears.
    /// </summary>
    public class TaxiAppSettingsPage : GenericDialogPage
    {
        private static TaxiAppSettingsPage _Instance;

        public static TaxiAppSettingsPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TaxiAppSettingsPage();
                }
                return _Instance;
            }
        }

        public TaxiAppSettingsPage() : base(new GenericDialogViewModel(new GenericDialogConfig
        {
            Title = "Indstillinger",
            Message = "Indstillingerne kunne ikke hentes. Kontroller forbindelsen til internettet og prøv igen.",
            BottomLeftButtonText = "Prøv igen",
            BottomLeftButtonOnSelectedCommand = MainViewModel.Instance.NavigateBackCommand
        }))
        {
        }
    }
}
