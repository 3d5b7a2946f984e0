/*
 * Drives the start screen. Each appearance resets the shared order request, then routes in a fixed
 * order: fetch settings if required, else run activation if the app is not validated, else replace
 * the root with the VIP view when VIP is enabled and the app is ready. Ready means validated plus
 * a stored, non-empty validation phone number, and most user commands return early without it.
 * Starting an order resets the shared order request, NewOrder, and the options and address view
 * models before pushing the ordering page.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.SerilogExtensions;
using Serilog;
using TaxiApp.Data;
using TaxiApp.Extensions;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.ValueConverters;
using TaxiApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created on first read of Instance with no locking.
        /// </summary>
        private static MainViewModel _Instance = null;

        public static MainViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MainViewModel();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Starts empty but is later set from settings through null-conditional access, so it can
        /// become null.
        /// </summary>
        private string _CompanyName = string.Empty;

        public string CompanyName
        {
            get { return _CompanyName; }
            set
            {
                if (!string.Equals(_CompanyName, value, StringComparison.Ordinal))
                {
                    _CompanyName = value;
                    OnPropertyChanged();
                }
            }
        }

        public MainViewModel() : base()
        {
        }

        public ICommand BeginNewOrderCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // An unvalidated app or a missing phone number stops here before any order
                    // state is touched.
                    if (_Navigation == null || !IsAppReadyForUser())
                    {
                        return;
                    }
                    if (CheckAndHandleAppActivation())
                    {
                        return;
                    }

                    // Resets the shared insert request before the ordering view model is built and
                    // started.
                    HandleRequestNewOrder();
                    
                    var viewModel = new OrderingViewModel(1);
                    if (viewModel.StartNewOrderCommand.CanExecute(null))
                    {
                        viewModel.StartNewOrderCommand.Execute(null);
                    }

                    // NewOrder is cleared after StartNewOrderCommand has run, then given the
                    // stored validation phone number, with an empty string when none is stored.
                    NewOrder.Instance.clear();

                    OrderingOptionsViewModel.Instance.ClearAll();
                    EnterAddressViewModel.Instance.ClearAll();

                    NewOrder.Instance.odr_phone_no = Preferences.Get("ValidationPhoneNumber", "");

                    await _Navigation.PushAsync(new OrderingPage(viewModel));
                });
            }
        }

        public ICommand OrderListCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_Navigation == null || !IsAppReadyForUser())
                    {
                        return;
                    }
                    // Pushes the shared page instance; unlike the activation and settings
                    // commands, there is no check for it already being on the stack.
                    await _Navigation.PushAsync(OrderListPage.Instance);
                });
            }
        }

        public ICommand BeginPhoneCallCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        // Failures such as missing dialer support or a null settings chain are
                        // logged as a warning and swallowed, so the command never throws.
                        PhoneDialer.Open(TaxiAppSettingsService.TaxiAppSettings.Company.PhoneNumber);
                    }
                    catch (Exception e)
                    {
                        Log.Logger.Here().Warning(e, "PhoneDialer");
                    }
                });
            }
        }

        public ICommand BeginAppActivationCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }
                    // The activation page is a shared instance, so it is not pushed a second time
                    // while already on the stack.
                    if (ExistObjectOnNavigationStack(ActivateAppPage.Instance))
                    {
                        return;
                    }

                    UserDialogs.Instance.ShowLoading(string.Empty, MaskType.Black);
                    // Shows the loading overlay for a fixed one second before the activation page
                    // is pushed.
                    await Task.Delay(1000);
                    UserDialogs.Instance.HideLoading();

                    await _Navigation.PushAsync(ActivateAppPage.Instance);
                });
            }
        }

        public ICommand BeginTaxiAppSettingsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }
                    if (ExistObjectOnNavigationStack(TaxiAppSettingsPage.Instance))
                    {
                        return;
                    }

                    // Fetches only when the service reports that a fetch is required, then copies
                    // the company name and may keep the screen on.
                    if (TaxiAppSettingsService.IsFetchRequired)
                    {
                        UserDialogs.Instance.ShowLoading(string.Empty, MaskType.Black);
                        var settings = await TaxiAppSettingsService.FetchAsync();
                        UserDialogs.Instance.HideLoading();
                        CompanyName = settings?.Company?.Name;

                        // With no settings, FlagsA is taken as 0, so ScreenAlwaysOn is treated as
                        // unset.
                        if (Dalmeren.Base.Adapters.FlagAdapter.IsFlagSet(settings?.FlagsA ?? 0, (long)TaxiAppSettingsFlagValue.ScreenAlwaysOn))
                        {
                            DeviceDisplay.KeepScreenOn = true;
                        }
                    }

                    // Checked again after the fetch: if a fetch is still required, the settings
                    // page is shown; otherwise routing continues with activation and then VIP, as
                    // in OnViewAppearing.
                    if (TaxiAppSettingsService.IsFetchRequired)
                    {
                        await _Navigation.PushAsync(TaxiAppSettingsPage.Instance);
                    }
                    else if (!CheckAndHandleAppActivation())
                    {
                        if (IsAppReadyForUser() && TaxiAppSettingsService.TaxiAppSettings?.Vip?.Enable == true)
                        {
                            if (NavigateMainVipCommand.CanExecute(null))
                            {
                                NavigateMainVipCommand.Execute(null);
                            }
                        }
                    }
                });
            }
        }

        public ICommand NavigateBackCommand
        {
            get
            {
                return new Command(async (args) =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }

                    await _Navigation.PopAsync();
                });
            }
        }

        public ICommand NavigateMainVipCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_Navigation == null || !IsAppReadyForUser())
                    {
                        return;
                    }
                    
                    await PopToNewRootAsync(new MainVipView());
                });
            }
        }

        /// <summary>
        /// Rebuilds the shared OrderInsertRequestSingleton as a fresh order: no prebooking, with
        /// the time set to now, an empty route and qualities list, and no note. Device ID and phone
        /// number come from stored preferences, and the double-confirmation flag is cleared. It
        /// runs on every appearance and again when a new order begins.
        /// </summary>
        private void HandleRequestNewOrder()
        {
            OrderInsertRequestSingleton.Instance.PreBookingSelected = false;
            // DateTime.Now is local device time.
            OrderInsertRequestSingleton.Instance.PreBookingTime = DateTime.Now;
            OrderInsertRequestSingleton.Instance.OrderRoutePoints = new System.Collections.Generic.List<Dalmeren.Gis.Models.GeoPoiAddress>();
            OrderInsertRequestSingleton.Instance.Note = null;
            OrderInsertRequestSingleton.Instance.Qualities = new System.Collections.Generic.List<SettingsOrderingQuality>();
            OrderInsertRequestSingleton.Instance.DeviceID = Preferences.Get("ValidationCode", "");
            OrderInsertRequestSingleton.Instance.AppVersion = AppInfo.VersionString;
            OrderInsertRequestSingleton.Instance.PhoneNumber = Preferences.Get("ValidationPhoneNumber", "");

            // Missing settings or ordering sections mean no double-confirmation support.
            OrderInsertRequestSingleton.Instance.SupportDoubleConfirmation = TaxiAppSettingsService.TaxiAppSettings?.Ordering?.SupportDoubleConfirmation ?? false;
            OrderInsertRequestSingleton.Instance.DoubleConfirmed = false;
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // Runs before routing, so the request is reset even when this appearance leads to
            // another page.
            HandleRequestNewOrder();

            CompanyName = TaxiAppSettingsService.TaxiAppSettings?.Company?.Name;

            // Settings come first because the activation and VIP checks depend on fetched
            // settings.
            if (CheckAndHandleTaxiAppSettings())
            {
                return;
            }
            if (CheckAndHandleAppActivation())
            {
                return;
            }
            if (IsAppReadyForUser() && TaxiAppSettingsService.TaxiAppSettings?.Vip?.Enable == true)
            {
                if (NavigateMainVipCommand.CanExecute(null))
                {
                    NavigateMainVipCommand.Execute(null);
                }
            }
        }

        // return true when the app is ready to be used by the user
        private bool IsAppReadyForUser()
        {
            // Unvalidated apps are never ready, whatever phone number is stored.
            if (!ValidationService.IsValidated)
            {
                return false;
            }
            // An empty stored phone number counts as not ready, the same as the empty default.
            if (Preferences.Get("ValidationPhoneNumber", "")?.Length <= 0)
            {
                return false;
            }

            return true;
        }

        // return true when a command exist to handle activation
        private bool CheckAndHandleAppActivation()
        {
            // Already validated: nothing to do, and the caller goes on with its own routing.
            if (ValidationService.IsValidated)
            {
                return false;
            }

            // Starts the activation command and still returns true, so the caller stops even if
            // the command returns early because navigation is null or the page is already shown.
            if (BeginAppActivationCommand.CanExecute(null))
            {
                BeginAppActivationCommand.Execute(null);
            }

            return true;
        }

        // return true when a command exist to handle fetching the settings
        private bool CheckAndHandleTaxiAppSettings()
        {
            // No fetch required: returns false so the caller goes on to the activation check.
            if (!TaxiAppSettingsService.IsFetchRequired)
            {
                return false;
            }

            if (BeginTaxiAppSettingsCommand.CanExecute(null))
            {
                BeginTaxiAppSettingsCommand.Execute(null);
            }

            // Execute returns at the command's first await, so this reads the settings held before
            // the fetch completes; the command sets CompanyName again once the fetch finishes.
            CompanyName = TaxiAppSettingsService.TaxiAppSettings?.Company?.Name;

            return true;
        }
    }
}
