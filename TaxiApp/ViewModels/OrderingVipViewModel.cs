/*
 * Collects and sends a VIP taxi order. Display fields are refilled from the VIP settings each time
 * the view appears. The order itself builds up in the shared VipOrderInsertRequestSingleton. The
 * options, account and destination are chosen on separate pages: each Begin…Command records the
 * page in inputState before pushing it. When this view appears again, OnViewAppearing copies that
 * page's selection into the shared request and resets the state. VipOrderInsertCommand fills the
 * remaining request fields, sends the request with basic authentication and an ApiKey header, and
 * returns to the root page on success.
 */
using Acr.UserDialogs;
using Dalmeren.Gis.Extensions;
using Dalmeren.Gis.Models;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Serilog;
using RestSharp.Authenticators;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using TaxiApp.Builder;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.Views;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace TaxiApp.ViewModels
{
    internal class OrderingVipViewModel : BaseViewModel
    {
        /// <summary>
        /// Which selection page was opened last, so OnViewAppearing reads back only that page's
        /// result; InputNone, the default, means nothing is pending.
        /// </summary>
        private enum InputState
        {
            InputNone,
            InputOptions,
            InputAccount,
            InputDestinationAddress
        }
        private static OrderingVipViewModel _Instance;
        /// <summary>
        /// Set for the length of a send so a second tap cannot start another one.
        /// </summary>
        private bool VipOrderInsertCommandRunning;

        private InputState inputState;
        private bool _logoVisible;
        private string _preBookingTime;
        private string _customerName;
        private string _startAddress;
        private bool _enableDestinationAddress;
        private bool _enableAccounts;
        private bool _enableQualities;
        private string _destinationAddress;
        private List<AccountModel> _accounts;
        private bool _enableNote;
        private string _orderOptions;
        private string _orderAccount;
        private string _orderNote;

        /// <summary>
        /// Created on first access and then shared by every caller.
        /// </summary>
        public static OrderingVipViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderingVipViewModel();
                }
                return _Instance;
            }
        }

        public bool LogoVisible
        {
            get => _logoVisible;
            set
            {
                if (_logoVisible == value)
                    return;
                _logoVisible = value;
                OnPropertyChanged();
            }
        }
        public string PreBookingTime
        {
            get => _preBookingTime;
            set
            {
                if (string.Equals(_preBookingTime, value, StringComparison.Ordinal))
                    return;
                _preBookingTime = value;
                OnPropertyChanged();
            }
        }
        public string CustomerName
        {
            get => _customerName;
            set
            {
                if (string.Equals(_customerName, value, StringComparison.Ordinal))
                    return;
                _customerName = value;
                OnPropertyChanged();
            }
        }
        public string StartAddress
        {
            get => _startAddress;
            set
            {
                if (string.Equals(_startAddress, value, StringComparison.Ordinal))
                    return;
                _startAddress = value;
                OnPropertyChanged();
            }
        }
        public string DestinationAddress
        {
            get => _destinationAddress;
            set
            {
                if (string.Equals(_destinationAddress, value, StringComparison.Ordinal))
                    return;
                _destinationAddress = value;
                OnPropertyChanged();
            }
        }
        public bool EnableDestinationAddress
        {
            get => _enableDestinationAddress;
            set
            {
                if (_enableDestinationAddress == value)
                    return;
                _enableDestinationAddress = value;
                OnPropertyChanged();
            }
        }
        public bool EnableAccounts
        {
            get => _enableAccounts;
            set
            {
                if (_enableAccounts == value)
                    return;
                _enableAccounts = value;
                OnPropertyChanged();
            }
        }
        public bool EnableQualities
        {
            get => _enableQualities;
            set
            {
                if (_enableQualities == value)
                    return;
                _enableQualities = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Equals compares list references here, so giving the same list instance back raises no
        /// change even if its items differ.
        /// </summary>
        public List<AccountModel> Accounts
        {
            get => _accounts;
            set
            {
                if (Equals(_accounts, value))
                    return;
                _accounts = value;
                OnPropertyChanged();
            }
        }
        public bool EnableNote
        {
            get => _enableNote;
            set
            {
                if (_enableNote == value)
                    return;
                _enableNote = value;
                OnPropertyChanged();
            }
        }
        public string OrderOptions
        {
            get => _orderOptions;
            set
            {
                if (string.Equals(_orderOptions, value, StringComparison.Ordinal))
                    return;
                _orderOptions = value;
                OnPropertyChanged();
            }
        }
        public string OrderAccount
        {
            get => _orderAccount;
            set
            {
                if (string.Equals(_orderAccount, value, StringComparison.Ordinal))
                    return;
                _orderAccount = value;
                OnPropertyChanged();
            }
        }
        public string OrderNote
        {
            get => _orderNote;
            set
            {
                if (string.Equals(_orderNote, value, StringComparison.Ordinal))
                    return;
                _orderNote = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Resets only the note; options, account and route points in the shared request are left
        /// as they are.
        /// </summary>
        public void ClearAll()
        {
            OrderNote = null;
        }

        public override void OnViewAppearing()
        {
            // Reset to this fixed text on every appearance.
            PreBookingTime = "Med det samme";
            CustomerName = TaxiAppSettingsService.TaxiAppSettings?.Vip?.CustomerName;
            StartAddress = TaxiAppSettingsService.TaxiAppSettings.Vip?.CustomerAddress;
            // A null VIP section or account list gives null, which GetValueOrDefault turns into 0
            // and so false. Two accounts give true.
            EnableAccounts = (TaxiAppSettingsService.TaxiAppSettings.Vip?.Accounts?.Count()).GetValueOrDefault() > 0;
            Accounts = TaxiAppSettingsService.TaxiAppSettings.Vip?.Accounts;
            EnableQualities = (TaxiAppSettingsService.TaxiAppSettings.Vip?.Qualities?.Count ?? 0) > 0;
            EnableDestinationAddress = TaxiAppSettingsService.TaxiAppSettings.Vip?.EnableDestinationAddress ?? false;
            EnableNote = TaxiAppSettingsService.TaxiAppSettings.Vip?.EnableNote ?? false;

            // The logo is shown only when neither the note nor the destination field is enabled.
            // Example: EnableNote false and EnableDestinationAddress true give false.
            LogoVisible = !EnableNote && !EnableDestinationAddress;

            // Route point 0 is the customer's own position. It is added only when the list is
            // empty, so later appearances keep the points already chosen.
            if (VipOrderInsertRequestSingleton.Instance.OrderRoutePoints == null)
            {
                VipOrderInsertRequestSingleton.Instance.OrderRoutePoints = new List<GeoPoiAddress>();
            }

            if (VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Count == 0)
            {
                VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Add(new GeoPoiAddress()
                {
                    WaypointPosition = TaxiAppSettingsService.TaxiAppSettings.Vip?.CustomerGeoPosition,
                    BuildingPosition = TaxiAppSettingsService.TaxiAppSettings.Vip?.CustomerGeoPosition,
                    PoiName = TaxiAppSettingsService.TaxiAppSettings.Vip?.CustomerName
                });
            }

            // The state is reset before reading, so a later return to this view does not copy the
            // same page's selection again.
            if(inputState == InputState.InputOptions)
            {
                inputState = InputState.InputNone;
                VipOrderInsertRequestSingleton.Instance.Qualities = OrderingOptionsViewModel.Instance.SelectedQualities;
            }
            // Quality names joined with commas. Example: two qualities named X and Y give "X,Y".
            // No qualities give an empty string.
            OrderOptions = string.Join(",", VipOrderInsertRequestSingleton.Instance.Qualities?.Select(q => q?.Name) ?? Enumerable.Empty<string>());

            if (inputState == InputState.InputAccount)
            {
                inputState = InputState.InputNone;
                VipOrderInsertRequestSingleton.Instance.Account = OrderingAccountsViewModel.Instance.SelectedAccount;
            }
            OrderAccount = VipOrderInsertRequestSingleton.Instance.Account?.AccountName;

            if (inputState == InputState.InputDestinationAddress)
            {
                inputState = InputState.InputNone;
                // Everything after the start point is dropped, so the list holds at most the start
                // point and one destination. Example: [start, old] becomes [start] after
                // RemoveRange(1, 1), then [start, new].
                if (VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Count > 1)
                {
                    VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.RemoveRange(1, VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Count - 1);
                }
                VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Add(EnterAddressViewModel.Instance.SelectedAddress);
            }

            // The second route point is the destination. Skip(1).FirstOrDefault gives null when
            // only the start point exists.
            var address = VipOrderInsertRequestSingleton.Instance.OrderRoutePoints.Skip(1).FirstOrDefault();
            DestinationAddress = address.IsAddressTextValid() ? address.Text(useActiveAddress:true) : null;
        }
        

        /// <summary>
        /// A new Command is built on each read, so the overlap guard lives in
        /// VipOrderInsertCommandRunning rather than in the command.
        /// </summary>
        public ICommand VipOrderInsertCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            // Returns without sending while an earlier send has set the flag, and leaves the flag
            // and the overlay to that send.
            if (VipOrderInsertCommandRunning)
            {
                Log.Logger.Here().Information("VipOrderInsert allready running");
                return;
            }

            // Shown before the try; the finally block hides it on every later exit.
            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);

            string orderErrorMessage = null;
            try
            {
                VipOrderInsertCommandRunning = true;
                // A client is built for each send and disposed when the try block ends. The stored
                // phone number and validation code are the basic-auth user and password, or empty
                // strings when nothing is stored.
                using var client = new RestClient(new RestClientOptions(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl)
                {
                    Authenticator = new HttpBasicAuthenticator(
                    Preferences.Get("ValidationPhoneNumber", ""),
                    Preferences.Get("ValidationCode", ""))
                });
                // The shared request object itself is filled and sent, so every value set here
                // stays in it after the send.
                var request = VipOrderInsertRequestSingleton.Instance;

                // The device ID is the stored phone number, the same value as PhoneNumber.
                request.DeviceID = Preferences.Get("ValidationPhoneNumber", "");
                request.AppVersion = AppInfo.VersionString;
                request.PhoneNumber = Preferences.Get("ValidationPhoneNumber", "");
                request.CustomerName = TaxiAppSettingsService.TaxiAppSettings?.Vip?.CustomerName;
                request.CustomerAddress = TaxiAppSettingsService.TaxiAppSettings?.Vip?.CustomerAddress;
                request.Note = OrderNote;

                // Checked only after the request fields are written, so the note and customer data
                // are already in the shared request when this returns.
                if (TaxiAppSettingsService.TaxiAppSettings?.Vip?.RequireOrderAccount == true)
                {
                    if(string.IsNullOrWhiteSpace(request.Account?.AccountNumber))
                    {
                        UserDialogs.Instance.Toast("Angiv konto");
                        return;
                    }
                }

                // The backend key bytes go into the ApiKey header as Base64 text.
                string apikey = Convert.ToBase64String(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey);
                var postRequest = new RestRequest("api/Orders/Vip", Method.Get)
                    .AddHeader("ApiKey", apikey)
                    .AddJsonBody(request);

                postRequest.RequestFormat = DataFormat.Json;
                var response = await client.PutAsync<VipOrderInsertResponse>(postRequest);
                // A null response, or a Success that is false or null, throws with the server's
                // ResponseMessage, so that message reaches the log through the exception.
                if (response?.Success != true)
                {
                    throw new Exception(response?.ResponseMessage ?? "Null-Message");
                }

                // The alert does not wait for the user before the pop to the root page.
                UserDialogs.Instance.Alert("Tak for Deres bestilling");
                Log.Logger.Here().Information("VipOrderInsert succeeded");
                await _Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                // Example: orderErrorMessage is null, so ?.Length is null and the comparison with
                // 0 is false, which selects the generic retry text.
                string messageOut = (orderErrorMessage)?.Length > 0 ? orderErrorMessage : "Bestillingen er IKKE gennemført. Prøv venligst igen!";

                Log.Logger.Here().Information(ex, "OrderInsert failed: {errorMessage}", messageOut);

                // Hidden before the alert so the alert is not covered; the finally block hides it
                // again.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(messageOut, "Fejl", null);
            }
            finally
            {
                // Runs on every exit after the flag is set, including the early return without an
                // account, so the overlay is hidden and the flag cleared.
                UserDialogs.Instance.HideLoading();
                VipOrderInsertCommandRunning = false;
            }
        });

        public ICommand BeginOptionsSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
                return;

            OrderingOptionsPage.Instance.Title = "Tilvalg";
            // Set before the push so the next OnViewAppearing on this view reads the selected
            // qualities.
            inputState = InputState.InputOptions;
            await _Navigation.PushAsync(OrderingOptionsPage.Instance);
        });

        public ICommand BeginAccountSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
                return;

            OrderingAccountsView.Instance.Title = "Konto";
            // Set before the push so the next OnViewAppearing on this view reads the selected
            // account.
            inputState = InputState.InputAccount;
            await _Navigation.PushAsync(OrderingAccountsView.Instance);
        });

        public ICommand BeginDestinationAddressSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
                return;

            EnterAddressView.Instance.Title = "Slutadresse";
            // Set before the push so the next OnViewAppearing on this view replaces the
            // destination with the entered address.
            inputState = InputState.InputDestinationAddress;
            await _Navigation.PushAsync(EnterAddressView.Instance);
        });

    }
}
