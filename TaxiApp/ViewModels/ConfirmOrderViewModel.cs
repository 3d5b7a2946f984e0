/*
 * Fills a confirmation screen from the shared order request in
 * OrderInsertRequestSingleton.Instance each time the view appears, then offers two ways to place
 * the order. The taximeter path clears the payment and posts the request straight to the order
 * insert endpoint. The advance payment path first posts the same request to a price endpoint, then
 * opens a payment page with the result and hands it OnPaymentCompletedCommand to report back. Both
 * requests use a ClientJsonAesEncrypted client keyed from the backend settings, and a boolean flag
 * per request stops a second tap from starting a parallel call. Every command does nothing while
 * the static BaseViewModel._Navigation is null.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.Gis.Adapters;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Refit;
using Serilog;
using TaxiApp.Builder;
using TaxiApp.Data;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.Views;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Every property setter returns early when the value is unchanged, so PropertyChanged fires
    /// only on real changes and bindings are not refreshed needlessly.
    /// </summary>
    class ConfirmOrderViewModel : BaseViewModel
    {
        string _startAddress;
        public string StartAddress
        {
            get
            {
                return _startAddress;
            }
            set
            {
                if (this._startAddress == value) return;

                this._startAddress = value;

                OnPropertyChanged(nameof(StartAddress));
            }
        }

        string _destinationAddress;
        public string DestinationAddress
        {
            get
            {
                return _destinationAddress;
            }
            set
            {
                if (this._destinationAddress == value) return;

                this._destinationAddress = value;

                OnPropertyChanged(nameof(DestinationAddress));
            }
        }

        private bool _destinationAddressVisible;
        public bool DestinationAddressVisible
        {
            get
            {
                return _destinationAddressVisible;
            }
            set
            {
                if (_destinationAddressVisible == value)
                    return;
                _destinationAddressVisible = value;
                OnPropertyChanged(nameof(DestinationAddressVisible));
            }
        }

        private bool _taximeterPaymentEnable;
        public bool TaximeterPaymentEnable
        {
            get
            {
                return _taximeterPaymentEnable;
            }
            set
            {
                if (_taximeterPaymentEnable == value)
                    return;
                _taximeterPaymentEnable = value;
                OnPropertyChanged(nameof(TaximeterPaymentEnable));
            }
        }

        /// <summary>
        /// Starts false, but OnViewAppearing sets it true each time the view appears.
        /// </summary>
        private bool _taximeterPaymentVisible = false;
        public bool TaximeterPaymentVisible
        {
            get
            {
                return _taximeterPaymentVisible;
            }
            set
            {
                if (_taximeterPaymentVisible == value)
                    return;
                _taximeterPaymentVisible = value;
                OnPropertyChanged(nameof(TaximeterPaymentVisible));
            }
        }

        /// <summary>
        /// Stays empty until OnViewAppearing picks the caption.
        /// </summary>
        string _taximeterPaymentButtonText = "";
        public string TaximeterPaymentButtonText
        {
            get
            {
                return _taximeterPaymentButtonText;
            }
            set
            {
                if (this._taximeterPaymentButtonText == value) return;

                this._taximeterPaymentButtonText = value;

                OnPropertyChanged(nameof(TaximeterPaymentButtonText));
            }
        }

        private bool _advancePaymentEnable;
        public bool AdvancePaymentEnable
        {
            get
            {
                return _advancePaymentEnable;
            }
            set
            {
                if (_advancePaymentEnable == value)
                    return;
                _advancePaymentEnable = value;
                OnPropertyChanged(nameof(AdvancePaymentEnable));
            }
        }

        /// <summary>
        /// OnViewAppearing forces this to false, and the button caption is chosen from it.
        /// </summary>
        private bool _advancePaymentVisible = false;
        public bool AdvancePaymentVisible
        {
            get
            {
                return _advancePaymentVisible;
            }
            set
            {
                if (_advancePaymentVisible == value)
                    return;
                _advancePaymentVisible = value;
                OnPropertyChanged(nameof(AdvancePaymentVisible));
            }
        }

        private bool _preBookingEnable;
        public bool PreBookingEnable
        {
            get
            {
                return _preBookingEnable;
            }
            set
            {
                if (_preBookingEnable == value)
                    return;
                _preBookingEnable = value;
                OnPropertyChanged(nameof(PreBookingEnable));
            }
        }

        /// <summary>
        /// Holds either the formatted pre-booking time or the fixed text for an immediate order, as
        /// chosen in OnViewAppearing.
        /// </summary>
        string _preBookingTime;
        public string PreBookingTime
        {
            get
            {
                return _preBookingTime;
            }
            set
            {
                if (this._preBookingTime == value) return;

                this._preBookingTime = value;

                OnPropertyChanged(nameof(PreBookingTime));
            }
        }

        private bool _optionsVisible;
        public bool OptionsVisible
        {
            get
            {
                return _optionsVisible;
            }
            set
            {
                if (_optionsVisible == value)
                    return;
                _optionsVisible = value;
                OnPropertyChanged(nameof(OptionsVisible));
            }
        }

        string _optionsText;
        public string OptionsText
        {
            get
            {
                return _optionsText;
            }
            set
            {
                if (this._optionsText == value) return;

                this._optionsText = value;

                OnPropertyChanged(nameof(OptionsText));
            }
        }

        private bool _noteVisible;
        public bool NoteVisible
        {
            get
            {
                return _noteVisible;
            }
            set
            {
                if (_noteVisible == value)
                    return;
                _noteVisible = value;
                OnPropertyChanged(nameof(NoteVisible));
            }
        }

        string _noteText;
        public string NoteText
        {
            get
            {
                return _noteText;
            }
            set
            {
                if (this._noteText == value) return;

                this._noteText = value;

                OnPropertyChanged(nameof(NoteText));
            }
        }

        /// <summary>
        /// Guards GetOrderPriceCommand against overlapping runs; it is set inside the try block and
        /// cleared in that run's finally block.
        /// </summary>
        bool GetOrderPriceCommandRunning = false;
        /// <summary>
        /// Guards OrderInsertCommand in the same way. It is an instance field, so it only blocks
        /// repeat runs started through this view model.
        /// </summary>
        bool OrderInsertCommandRunning = false;

        /// <summary>
        /// Rebuilds all bound values from the singleton request on every appearance, so edits made
        /// to the order on other pages show up when the user returns here.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // The null-conditional chain falls back to false when the settings object or its
            // Ordering section is missing.
            PreBookingEnable = TaxiAppSettingsService.TaxiAppSettings?.Ordering?.PreBookingEnable ?? false;
            // The format uses culture-dependent day and month names and a 24-hour clock.
            PreBookingTime = OrderInsertRequestSingleton.Instance.PreBookingSelected ? OrderInsertRequestSingleton.Instance.PreBookingTime.ToString("ddd, MMM d, yyyy, HH:mm") : "Med det samme";

            // Skip(0) and Skip(1) take the first and second route points. With fewer points,
            // FirstOrDefault yields the default value, and the adapter's handling of it decides
            // the text. Later route points are not shown.
            StartAddress = AddressToStringAdapter.ToString(OrderInsertRequestSingleton.Instance.OrderRoutePoints.Skip(0).FirstOrDefault());
            DestinationAddress = AddressToStringAdapter.ToString(OrderInsertRequestSingleton.Instance.OrderRoutePoints.Skip(1).FirstOrDefault());

            // A null address makes the lifted comparison null > 0, which is false, so both a null
            // and an empty destination hide the row.
            DestinationAddressVisible = DestinationAddress?.Length > 0;

            TaximeterPaymentEnable = true;
            TaximeterPaymentVisible = true;

            AdvancePaymentEnable = false;
            AdvancePaymentVisible = false;

            // This uses the same lifted comparison: a null instance or a null list gives false,
            // not an exception.
            OptionsVisible = OrderInsertRequestSingleton.Instance?.Qualities?.Count > 0;
            // Names are joined with a bare comma. For example, qualities named A and B give "A,B",
            // and a null list joins the empty sequence into an empty string.
            OptionsText = string.Join(",", OrderInsertRequestSingleton.Instance?.Qualities?.Select(q => q.Name) ?? Enumerable.Empty<String>());

            // Whitespace-only notes are hidden, but NoteText still receives the raw value.
            NoteVisible = !string.IsNullOrWhiteSpace(OrderInsertRequestSingleton.Instance?.Note);
            NoteText = OrderInsertRequestSingleton.Instance?.Note;

            // AdvancePaymentVisible was set false above, so this always takes the second caption.
            this.TaximeterPaymentButtonText = AdvancePaymentVisible ? "Godkend (taxameterpris)" : "Bestil nu";
        }

        /// <summary>
        /// The getter builds a new Command on each access. The lambda is marked async but awaits
        /// nothing.
        /// </summary>
        public ICommand TaximeterOrderCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (BaseViewModel._Navigation == null) return;
                    // This also returns a new Command built without a canExecute delegate, so
                    // CanExecute is true. The real duplicate guard is the
                    // OrderInsertCommandRunning check inside it.
                    ICommand orderInsert = this.OrderInsertCommand;
                    if (!orderInsert.CanExecute(null)) return;

                    // The shared request gets a fresh PaymentModel. This overwrites any payment
                    // stored earlier, so a taximeter order never carries an advance payment.
                    OrderInsertRequestSingleton.Instance.Payment = new PaymentModel();
                    // Execute starts the async insert without awaiting it, so this lambda returns
                    // while the request is still in flight.
                    orderInsert.Execute(null);
                });
            }
        }

        public ICommand AdvancePaymentOrderCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (BaseViewModel._Navigation == null) return;
                    // CanExecute is true here as well, because the command has no canExecute
                    // delegate. Repeat taps are stopped by GetOrderPriceCommandRunning instead.
                    if (!this.GetOrderPriceCommand.CanExecute(null)) return;
                    this.GetOrderPriceCommand.Execute(null);
                });
            }
        }

        /// <summary>
        /// Passed into AdvancePaymentViewModel and called with a PaymentResult once the payment
        /// page finishes.
        /// </summary>
        public ICommand OnPaymentCompletedCommand
        {
            get
            {
                return new Command(async (object args) =>
                {
                    if (BaseViewModel._Navigation == null) return;

                    // The as-cast turns any argument of another type into null, which then counts
                    // as a failed payment.
                    PaymentResult paymentResult = args as PaymentResult;

                    // A payment counts as failed unless it is present, succeeded and positive. For
                    // example, PaymentSucceeded true with PaymentCents 0 still takes this branch.
                    if (paymentResult == null || paymentResult.PaymentCents <= 0 || paymentResult.PaymentSucceeded == false)
                    {
                        string err = paymentResult?.PaymentErrorMessage;
                        UserDialogs.Instance.Alert("Betalingen blev ikke gennemført!\n\n" + err, "Fejl");
                        // Pops one page off the navigation stack instead of returning to the root.
                        await BaseViewModel._Navigation.PopAsync();
                        return;
                    }

                    try
                    {
                        // The success branch sends no request of its own. It shows the overlay and
                        // a five-second toast, then returns to the root page, and the finally
                        // block hides the overlay.
                        UserDialogs.Instance.ShowLoading("Opretter ordre");

                        UserDialogs.Instance.Toast("Tak for Deres bestilling.", TimeSpan.FromSeconds(5));
                        await BaseViewModel._Navigation.PopToRootAsync();
                    }
                    catch (Exception)
                    {
                        // On failure, one page is popped before the alert is shown.
                        await BaseViewModel._Navigation.PopAsync();
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert("Bestillingen kunne ikke oprettes. Kontakt venligst centralen!", "Fejl");
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                });
            }
        }

        /// <summary>
        /// Asks the backend for a price. On success it opens the payment page; any failure ends in
        /// one generic alert.
        /// </summary>
        public ICommand GetOrderPriceCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (BaseViewModel._Navigation == null) return;

                    // Repeated taps while a price request is pending are ignored. The flag is
                    // cleared in the finally block of the request that set it.
                    if (this.GetOrderPriceCommandRunning) return;
                    try
                    {
                        this.GetOrderPriceCommandRunning = true;
                        UserDialogs.Instance.ShowLoading("Beregner...");

                        // A new client is built on each run. If the settings or the Backend
                        // section are missing, the key is null.
                        var webClient = new ClientJsonAesEncrypted()
                        {
                            EncryptionKey = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey
                        };

                        OrderInsertRequest request = OrderInsertRequestSingleton.Instance;
                        // The same shared instance is built and posted, so the price is computed
                        // from the order as the singleton currently holds it.
                        BaseRequestBuilder.Build(request);

                        // String concatenation treats a null DefaultUrl as empty, so missing
                        // settings leave only the relative path.
                        String url = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl + "/api/app/CalculatePrice";

                        _ResponseOrderPrice resPrice = await webClient.PostAsync<_ResponseOrderPrice>(url, request);

                        // Every unusable reply is turned into an exception so the catch block
                        // shows the single price error. For example, Success true and
                        // IsPriceCalculated true with PriceCalculatedCents 0 still throws.
                        if (resPrice == null || !resPrice.Success || !resPrice.IsPriceCalculated || resPrice.PriceCalculatedCents <= 0)
                        {
                            throw new Exception();
                        }

                        // The overlay is hidden before the push so it does not cover the payment
                        // page.
                        UserDialogs.Instance.HideLoading();
                        // The price response and this view model's completion command go to the
                        // payment page. The result comes back through OnPaymentCompletedCommand.
                        await BaseViewModel._Navigation.PushAsync(new AdvancePaymentPage(new AdvancePaymentViewModel(resPrice, this.OnPaymentCompletedCommand)));
                    }
                    catch (Exception)
                    {
                        // Network errors, failed decoding and rejected prices all show this same
                        // message.
                        String errorMessage = "Prisen kan ikke beregnes i øjeblikket!";
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert(errorMessage, "Fejl");
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                        this.GetOrderPriceCommandRunning = false;
                    }
                });
            }
        }

        /// <summary>
        /// Posts the order. When the server asks for it, the user confirms and the request is
        /// posted a second time; afterwards the user is returned to the root page with a result
        /// alert.
        /// </summary>
        public ICommand OrderInsertCommand { get {
            return new Command(async () =>
            {
                if (BaseViewModel._Navigation == null) return;

                // This check sits before the try, so its early return leaves the flag and the
                // overlay to the insert that is running.
                if (this.OrderInsertCommandRunning)
                {
                    Log.Logger.Here().Information("OrderInsert allready running");
                    return;
                }

                // The overlay is shown only after the running check, so a rejected repeat tap does
                // not touch the overlay of the insert already running.
                UserDialogs.Instance.ShowLoading("Vent venligst");

                // Declared outside the try so the catch block can show the server's own message.
                String orderErrorMessage = null;

                try
                {
                    // The flag is set inside the try so the finally block always clears it, even
                    // when the request throws.
                    this.OrderInsertCommandRunning = true;

                    var webClient = new ClientJsonAesEncrypted()
                    {
                        EncryptionKey = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey
                    };

                    OrderInsertRequest request = OrderInsertRequestSingleton.Instance;
                    BaseRequestBuilder.Build(request);

                    // As with the price URL, a null DefaultUrl leaves only the relative path.
                    String url = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl + "/api/Orders/Insert";

                    OrderInsertResponse orderInsertRes = await webClient.PostAsync<OrderInsertResponse>(url, request);

                    // The == true comparison also handles a null response, which skips this
                    // branch.
                    if (orderInsertRes?.DoubleConfirmationRequired == true)
                    {
                        // The overlay is hidden so the confirmation dialog is visible. The prompt
                        // and both button labels come from the server response, and no title is
                        // given.
                        UserDialogs.Instance.HideLoading();
                        bool confirmed = await UserDialogs.Instance.ConfirmAsync(orderInsertRes.ResponseMessage, null, orderInsertRes.DoubleConfirmBtnAccept, orderInsertRes.DoubleConfirmBtnCancel);
                        if (!confirmed)
                        {
                            // Declining returns to the root page. The return is inside the try, so
                            // the finally block still hides the overlay and clears the flag.
                            await BaseViewModel._Navigation.PopToRootAsync();
                            return;
                        }

                        // The flag is set on the shared singleton and the same request is posted
                        // again. The second response replaces the first, and it is only checked
                        // for Success, not asked about again.
                        request.DoubleConfirmed = true;

                        UserDialogs.Instance.ShowLoading("Vent venligst");
                        orderInsertRes = await webClient.PostAsync<OrderInsertResponse>(url, request);
                    }

                    // Captured before the success check so that a rejected order's server message
                    // reaches the alert in the catch block.
                    orderErrorMessage = orderInsertRes?.ResponseMessage;

                    if (orderInsertRes == null || !orderInsertRes.Success)
                    {
                        // A null or unsuccessful response is turned into an exception so the catch
                        // block handles it.
                        throw new Exception();
                    }

                    //Update Count
                    OrderCountItemDB.Instance.UpdateItemCount(request.OrderRoutePoints.FirstOrDefault()?.StreetName,
                        request.OrderRoutePoints.FirstOrDefault()?.HouseNumber,
                        request.OrderRoutePoints.FirstOrDefault()?.PostalCode,
                        request.OrderRoutePoints.FirstOrDefault()?.CityName,
                        request.OrderRoutePoints.FirstOrDefault()?.BuildingPosition);

                    // The overlay is hidden before navigating so the alert shown after
                    // PopToRootAsync is not covered.
                    UserDialogs.Instance.HideLoading();
                    await BaseViewModel._Navigation.PopToRootAsync();
                    UserDialogs.Instance.Alert("De kan følge aktuel status under Bestillinger", "Tak for Deres bestilling");
                    Log.Logger.Here().Information("OrderInsert succeeded");
                }
                catch (Exception ex)
                {
                    // A non-empty server message wins. Exceptions thrown before a response arrives
                    // leave orderErrorMessage null, so the fallback text is shown.
                    String errorMessage = (orderErrorMessage?.Length > 0 ? orderErrorMessage : "Bestillingen er IKKE gennemført. Prøv venligst igen!");
                    // The exception and the chosen message are both logged.
                    Log.Logger.Here().Information(ex, "OrderInsert failed: {errorMessage}", errorMessage);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(errorMessage, "Fejl");
                }
                finally
                {
                    // HideLoading runs again here, so no way out of the insert leaves the overlay
                    // shown.
                    UserDialogs.Instance.HideLoading();
                    // Clearing the flag here lets the next tap start a new insert after any
                    // outcome, including a declined confirmation.
                    this.OrderInsertCommandRunning = false;
                }
            });
        } }
    }
}
