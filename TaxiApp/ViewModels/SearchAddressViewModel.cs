/*
 * Backs the address search page, which is created with a caller's command. SearchCommand sends the
 * trimmed text to the GIS SearchAddress endpoint and puts the matches in Addresses.
 * AddressTappedCommand passes a tapped GeoPoiAddressMatch on to the caller's command; the view
 * model itself never closes the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.Gis.Models;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Serilog;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Searches streets by the typed text; the tapped match is handed to the command the caller
    /// gave, which takes it and closes this page.
    /// </summary>
    internal class SearchAddressViewModel : BaseViewModel
    {
        /// <summary>
        /// May be null, in which case taps do nothing.
        /// </summary>
        private readonly ICommand selectedCommand;

        public SearchAddressViewModel(ICommand selectedCommand) : base()
        {
            this.selectedCommand = selectedCommand;
        }

        private string _SearchText;
        public string SearchText
        {
            get => _SearchText;
            set
            {
                if (_SearchText != value)
                {
                    _SearchText = value;
                    OnPropertyChanged();
                }
            }
        }

        private IEnumerable<GeoPoiAddressMatch> _Addresses;
        public IEnumerable<GeoPoiAddressMatch> Addresses
        {
            get => _Addresses;
            set
            {
                if (_Addresses != value)
                {
                    _Addresses = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand SearchCommand => new Command(async () =>
        {
            // Blank text sends no request.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }

            UserDialogs.Instance.ShowLoading("Adresseopslag", MaskType.Black);
            try
            {
                var backend = TaxiAppSettingsService.TaxiAppSettings?.Backend;
                // The text is trimmed and escaped as one path segment: " Main St " becomes
                // Main%20St, giving G/api/gis/SearchAddress/K/Main%20St for GIS base G and key K.
                // GisUrl falls back to DefaultUrl.
                var url = string.Format("{0}/api/gis/SearchAddress/{1}/{2}",
                    backend?.GisUrl ?? backend?.DefaultUrl, backend?.GisKey, Uri.EscapeDataString(SearchText.Trim()));
                // On failure Addresses keeps its previous matches.
                Addresses = await new ClientJson().GetAsync<List<GeoPoiAddressMatch>>(url);
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception exception)
            {
                Log.Logger.Here().Warning(exception, "SearchAddress failed");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Fejl i adresseopslag. Prøv igen!", "Fejl");
            }
        });

        public ICommand AddressTappedCommand => new Command<object>((args) =>
        {
            // Only real matches are passed on, and only when the caller's command accepts them.
            if (args is GeoPoiAddressMatch && selectedCommand?.CanExecute(args) == true)
            {
                selectedCommand.Execute(args);
            }
        });
    }
}
