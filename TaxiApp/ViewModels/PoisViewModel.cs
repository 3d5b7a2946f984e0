/*
 * Loads the company's points of interest from the backend into Pois each time the page appears. A
 * tap records the item in SelectedPoiItem and pops the page. Both values stay on the shared
 * instance between visits, so the previous list shows while a new one loads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.SerilogExtensions;
using Serilog;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Lists the company's points of interest. After the page is popped, the tapped POI stays in
    /// SelectedPoiItem on the shared instance.
    /// </summary>
    internal class PoisViewModel : BaseViewModel
    {
        private static PoisViewModel _Instance = null;

        public static PoisViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new PoisViewModel();
                }
                return _Instance;
            }
        }

        private PoiModel _SelectedPoiItem;
        public PoiModel SelectedPoiItem
        {
            get { return _SelectedPoiItem; }
            set
            {
                if (!object.Equals(_SelectedPoiItem, value))
                {
                    _SelectedPoiItem = value;
                    OnPropertyChanged();
                }
            }
        }

        private IEnumerable<PoiModel> _Pois = null;
        public IEnumerable<PoiModel> Pois
        {
            get { return _Pois; }
            set
            {
                // Compared by reference, so assigning a new list with the same items still
                // notifies.
                if (_Pois != value)
                {
                    _Pois = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This method is async void, so its caller can't await it. All failures are caught here
        /// and shown as an alert instead of escaping.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            try
            {
                var response = await new TaxiAppWebService(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl).GetAddressPoi();
                // A null reply sets Pois to null.
                Pois = response?.Pois;
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exception)
            {
                Log.Logger.Here().Warning(exception, "Pois failed");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Fejl!", "Fejl");
            }
        }

        public ICommand ItemTappedCommand => new Command<object>(async (args) =>
        {
            if (_Navigation == null)
            {
                return;
            }

            // A tap on something that isn't a PoiModel sets the selection to null, and the page is
            // still popped.
            SelectedPoiItem = args as PoiModel;
            await _Navigation.PopAsync();
        });
    }
}
