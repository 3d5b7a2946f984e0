/*
 * Keeps one shared set of ordering options: when the view appears, it builds a checklist of
 * qualities from the app settings and marks each one already saved in SelectedQualities. The
 * confirm command copies the checked items back into SelectedQualities and pops the page, so the
 * choice carries over to the next visit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels {
    internal class OrderingOptionsViewModel : BaseViewModel {
        private static OrderingOptionsViewModel _Instance;

        /// <summary>
        /// Created on first read and then reused, so SelectedQualities lasts after the page is
        /// closed and opened again.
        /// </summary>
        public static OrderingOptionsViewModel Instance {
            get {
                if (_Instance == null) {
                    _Instance = new OrderingOptionsViewModel();
                }

                return _Instance;
            }
        }

        private bool onApperingLoadingOverlay;

        private List<SelectQuality> _SelectQualities;
        public List<SelectQuality> SelectQualities {
            get { return _SelectQualities; }
            set {
                // Equals here compares list references, so assigning the same list instance raises
                // no notification, while a new list with the same items does.
                if (Equals(_SelectQualities, value))
                    return;
                _SelectQualities = value;
                OnPropertyChanged();
            }
        }

        private List<SettingsOrderingQuality> _SelectedQualities;
        public List<SettingsOrderingQuality> SelectedQualities {
            get { return _SelectedQualities; }
            set {
                if (Equals(_SelectedQualities, value))
                    return;
                _SelectedQualities = value;
                OnPropertyChanged();
            }
        }

        public override void OnViewAppearing() {
            base.OnViewAppearing();

            // VIP qualities are used only when Vip.Enable is true; a null Vip, a false flag or a
            // null Enable falls back to the Ordering qualities.
            List<SettingsOrderingQuality> SettingsQualities = TaxiAppSettingsService.TaxiAppSettings?.Vip?.Enable == true ? TaxiAppSettingsService.TaxiAppSettings?.Vip?.Qualities : TaxiAppSettingsService.TaxiAppSettings?.Ordering?.Qualities;
            List<SelectQuality> Qualities = SettingsQualities?.Select(q =>
                                                                          new SelectQuality() {
                                                                              Selected = SelectedQualities?.Where(sq => sq.Id == q.Id)?.Any() == true,
                                                                              Id = q.Id,
                                                                              Name = q.Name ?? q.Quality,
                                                                              Quality = q.Quality,
                                                                          })
                                                         ?.ToList();

            // If there are no settings, the checklist becomes an empty list rather than null.
            SelectQualities = Qualities ?? new List<SelectQuality>();

        }

        public void ClearAll() {
            // Only the saved list is cleared; the checkmarks already shown reset on the next
            // OnViewAppearing.
            SelectedQualities = new List<SettingsOrderingQuality>();
        }

        public ICommand BeginSelectionConfirmCommand => new Command(async () => {
            if (_Navigation == null)
                return;
            // Without navigation the command returns first, so nothing is saved. Otherwise the
            // checked items are cast back to SettingsOrderingQuality before the page pops.
            SelectedQualities = SelectQualities?.Where(q => q.Selected)?.Select(q => (SettingsOrderingQuality)q)?.ToList() ?? new List<SettingsOrderingQuality>();
            await _Navigation.PopAsync(true).ConfigureAwait(false);
        });
    }
}
