/*
 * Drives the activation page through two commands that must run in order. BeginValidationCommand
 * asks the backend for a code for the trimmed phone number and keeps the code with that number.
 * ConfirmValidationCommand compares the typed code with it, stores the number in preferences,
 * validates it through ValidationService and drops the cached settings before popping the page.
 * One shared instance holds this state across visits to the page.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.SerilogExtensions;
using Serilog;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Activation of the app: the backend texts a code to the typed phone number, and the typed
    /// code must match it before the device is validated for that number.
    /// </summary>
    internal class ActivateAppViewModel : BaseViewModel
    {
        /// <summary>
        /// Counted after trimming: " 12345 " has 5 characters and is refused, while "123456" is
        /// accepted.
        /// </summary>
        private const int PhoneNumberLengthMin = 6;

        private static ActivateAppViewModel _Instance;

        /// <summary>
        /// Created on first read and then reused, so codes and typed text survive leaving and
        /// reopening the page.
        /// </summary>
        public static ActivateAppViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ActivateAppViewModel();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The code the backend sent by SMS, and the number it was sent to.
        /// </summary>
        private string sentValidationCode;
        private string sentPhoneNumber;
        /// <summary>
        /// True while the code request runs. It blocks a second start and makes Ready4Validation
        /// false, so a bound button can disable itself.
        /// </summary>
        private bool validationRunning;

        private string _PhoneNumber;
        public string PhoneNumber
        {
            get => _PhoneNumber;
            set
            {
                if (_PhoneNumber != value)
                {
                    _PhoneNumber = value;
                    OnPropertyChanged();
                    // Ready4Validation is computed from PhoneNumber, so bindings to it need this
                    // extra notice.
                    OnPropertyChanged(nameof(Ready4Validation));
                }
            }
        }

        private string _ValidationCode;
        public string ValidationCode
        {
            get => _ValidationCode;
            set
            {
                if (_ValidationCode != value)
                {
                    _ValidationCode = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool Ready4Validation => !validationRunning && (PhoneNumber?.Trim().Length ?? 0) >= PhoneNumberLengthMin;

        /// <summary>
        /// Each read builds a new Command with no CanExecute, so the guard below is the only thing
        /// that stops a start without a valid number or a second start.
        /// </summary>
        public ICommand BeginValidationCommand => new Command(async () =>
        {
            if (!Ready4Validation)
            {
                return;
            }

            validationRunning = true;
            OnPropertyChanged(nameof(Ready4Validation));
            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            try
            {
                var webService = new TaxiAppWebService(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl);
                var response = await webService.PostValidationApp(new AppValidationRequest
                {
                    ApiKey = DefaultSettingsModel.AppApiKey,
                    PhoneNumber = PhoneNumber.Trim()
                });
                // An empty or missing code is treated as a failure and goes to the catch branch.
                if (string.IsNullOrWhiteSpace(response?.ValidationCode))
                {
                    throw new Exception("Invalid response");
                }

                sentValidationCode = response.ValidationCode;
                // The number is stored as it was sent, so later edits of PhoneNumber don't change
                // which number is confirmed.
                sentPhoneNumber = PhoneNumber.Trim();
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Aktiveringskoden er sendt som SMS til " + sentPhoneNumber, "Aktivering");
            }
            catch (Exception exception)
            {
                Log.Logger.Here().Warning(exception, "BeginValidation");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Aktiveringen kunne ikke påbegyndes. Prøv igen!", "Fejl");
            }
            finally
            {
                // Runs on both success and failure, so the start button is always enabled again.
                validationRunning = false;
                OnPropertyChanged(nameof(Ready4Validation));
            }
        });

        public ICommand ConfirmValidationCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            // Before a code has been sent this check always fails. The typed code is trimmed and
            // compared ordinally, so case matters.
            if (sentValidationCode == null || !string.Equals(ValidationCode?.Trim(), sentValidationCode, StringComparison.Ordinal))
            {
                UserDialogs.Instance.Alert("Aktiveringskoden er forkert!", "Fejl");
                return;
            }

            // ValidateAsync sends the request with the stored number, so it is stored first.
            Preferences.Set("ValidationPhoneNumber", sentPhoneNumber);

            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            var settings = TaxiAppSettingsService.TaxiAppSettings;
            // A missing office ID is sent as empty text.
            var result = await ValidationService.ValidateAsync(settings?.Company?.OfficeId ?? "", sentPhoneNumber,
                settings?.Backend?.ValidationUrl, settings?.Backend?.ValidationKey);
            UserDialogs.Instance.HideLoading();

            // On failure the sent code is kept, so the user can confirm again without asking for a
            // new SMS.
            if (!result.Success)
            {
                UserDialogs.Instance.Alert("Aktiveringen kunne ikke gennemføres. Prøv igen!", "Fejl");
                return;
            }

            // Clearing the code means any further confirmation needs a new begin.
            sentValidationCode = null;
            ValidationCode = null;
            // The settings depend on the phone number, so they are fetched again for it.
            TaxiAppSettingsService.InvalidateTaxiAppSettings();
            await _Navigation.PopAsync();
        });
    }
}
