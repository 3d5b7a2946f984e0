/*
 * Backs the order page through one shared instance, whose Order is set before the page is shown.
 * Cancelling posts an encrypted OrderCancelRequest for the order's ID to the backend's
 * Orders/Cancel endpoint. The page is popped only when the backend reports success; any failure
 * leaves the page open with an alert.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Serilog;
using TaxiApp.Builder;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// One order from the order list, which the user may cancel while it is active.
    /// </summary>
    internal class OrderViewModel : BaseViewModel
    {
        private static OrderViewModel _Instance;

        public static OrderViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderViewModel();
                }
                return _Instance;
            }
        }

        private OrderModelEx _Order;
        public OrderModelEx Order
        {
            get => _Order;
            set
            {
                if (!Equals(_Order, value))
                {
                    _Order = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand CancelOrderCommand => new Command(async () =>
        {
            // Only orders whose IsCancelable is true can be cancelled; a null order or a null flag
            // counts as not cancelable.
            if (_Navigation == null || Order?.IsCancelable != true)
            {
                return;
            }

            UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            try
            {
                // The request is encrypted with the backend's DefaultKey, which is read from the
                // current settings on each cancel.
                var client = new ClientJsonAesEncrypted
                {
                    EncryptionKey = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey
                };
                var request = new OrderCancelRequest { CancelId = Order.Id };
                // The request passes through BaseRequestBuilder.Build before it is posted.
                BaseRequestBuilder.Build(request);

                var response = await client.PostAsync<OrderCancelResponse>(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl + "/api/Orders/Cancel", request);
                // A null or unsuccessful reply is turned into an exception, so it takes the same
                // alert path as a network failure.
                if (response == null || !response.Success)
                {
                    throw new Exception("Invalid response");
                }

                UserDialogs.Instance.HideLoading();
                await _Navigation.PopAsync();
            }
            catch (Exception exception)
            {
                Log.Logger.Here().Warning(exception, "OrderCancel failed");
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Turen kunne ikke annulleres. Kontakt venligst centralen!", "Fejl");
            }
        });
    }
}
