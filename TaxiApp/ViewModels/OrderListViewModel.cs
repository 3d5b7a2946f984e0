/*
 * Loads the user's orders from the backend and keeps reloading them while the view is active.
 * OnViewAppearing starts a load with a blocking overlay, and OnTimer1Sec starts a silent one once
 * 5 seconds have passed since the last load began. Both go through BeginOrderListLoad, which posts
 * the request, sorts the orders and assigns OrderList. While orderListLoading is set, a new load
 * returns at once. Tapping a cancelable order hands it to OrderViewModel and opens the order page.
 */
using Acr.UserDialogs;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TaxiApp.Builder;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    internal class OrderListViewModel : BaseViewModel
    {
        /// <summary>
        /// Created on first access to Instance and then shared, so other view models and pages see
        /// the same list and load state.
        /// </summary>
        private static OrderListViewModel _Instance;
        private bool onApperingLoadingOverlay;
        private IEnumerable<OrderModelEx> _OrderList;

        public static OrderListViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderListViewModel();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Bound list of orders; its setter raises a change only when the content differs from what
        /// is shown.
        /// </summary>
        public IEnumerable<OrderModelEx> OrderList
        {
            get => _OrderList;
            set
            {
                if (Equals(_OrderList, value))
                    return;
                // The items are compared by their values, not by reference, because each reload
                // builds new OrderModelEx objects. Example: old and new lists both hold 3 orders
                // with the same state messages and address texts in the same order; the loop runs
                // to i = 3 and the setter returns without notifying, so a 5-second poll with no
                // changes does not redraw the list.
                if (_OrderList != null && value != null && _OrderList.Count() == value.Count())
                {
                    int i;
                    for(i = 0; i < value.Count(); i++)
                    {
                        if((!value.ElementAt(i).OrderStateMessage.Equals(_OrderList.ElementAt(i).OrderStateMessage)) ||
                           (!value.ElementAt(i).AddressText.Equals(_OrderList.ElementAt(i).AddressText)))
                        {
                            // The first difference stops the loop with i below the count, so
                            // execution falls through to the assignment and the change
                            // notification.
                            break;
                        }
                    }
                    if(i >= value.Count())
                    {
                        return;
                    }
                }

                if (!Equals(_OrderList, value))
                {
                    _OrderList = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Measures time since the last load started, not since it finished; the timer reads it to
        /// decide when to reload.
        /// </summary>
        Stopwatch orderListLoadStopwatch;
        bool orderListLoading;

        public OrderListViewModel()
        {
            orderListLoadStopwatch = Stopwatch.StartNew();
            orderListLoading = false;
        }
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // A Command built without a canExecute delegate reports true, so the orderListLoading
            // check inside the command is what stops overlapping loads.
            if (BeginOrderListLoad.CanExecute(null))
            {
                // Undantagelse fra normal mønster ved ordre status
                onApperingLoadingOverlay = true;
                BeginOrderListLoad.Execute(null);
            }
        }
        public override void OnTimer1Sec()
        {
            base.OnTimer1Sec();

            // Opdatering af ordre status
            if (IsViewActive)
            {
                // Ticks come once a second, so an active view reloads about every 5 to 6 seconds.
                // A tick during a slow load reaches the command and returns there on the loading
                // flag.
                if(orderListLoadStopwatch.ElapsedMilliseconds >= 5_000)
                {
                    if (BeginOrderListLoad.CanExecute(null))
                    {
                        BeginOrderListLoad.Execute(null);
                    }
                }
            }
        }       
        /// <summary>
        /// Each read of the property builds a new Command, so no state is kept in the command
        /// itself.
        /// </summary>
        public ICommand BeginOrderListLoad => new Command(async () =>
        {
            if (orderListLoading)
                return;

            if(onApperingLoadingOverlay)
            {
                UserDialogs.Instance.ShowLoading("Vent venligst", MaskType.Black);
            }
            orderListLoading = true;
            // Restarted here, so the 5-second interval counts from the start of this load.
            orderListLoadStopwatch = Stopwatch.StartNew();

            try
            {
                var client = new ClientJsonAesEncrypted();
                client.EncryptionKey = TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey;
                var request = new OrderListRequest();
                
                BaseRequestBuilder.Build(request);
                // After ConfigureAwait(false) the rest, including the OrderList assignment and its
                // PropertyChanged, may run on a thread-pool thread.
                var response = await client.PostAsync<OrderListResponse>(TaxiAppSettingsService.TaxiAppSettings.Backend.DefaultUrl + "/api/Orders/List", request).ConfigureAwait(false);
                // A null or failed response goes to the catch block, so the previous list stays on
                // screen.
                if (response == null || response.Success == false)
                {
                    throw new Exception("Invalid response");
                }

                // Active orders come first (true sorts above false when descending), then the
                // highest Id. Example: Id 5 inactive, 7 active, 9 inactive gives 7, 9, 5. Null
                // Orders gives a null list.
                OrderList = response.Orders?
                    .Select(o => new OrderModelEx(o, TaxiAppSettingsService.TaxiAppSettings?.Ordering?.ShowVehicleNumber == true))
                    .OrderByDescending(o => o.Active)
                    .ThenByDescending(o => o.Id);
            }
            catch (Exception ex)
            {
                Log.Logger.Here().Information(ex, "OrderList failed");
                
                var errorText = "Fejl!";

                if (onApperingLoadingOverlay)
                {
                    // The overlay is hidden before the alert so the alert is not covered.
                    UserDialogs.Instance.HideLoading();
                }
                UserDialogs.Instance.Alert(errorText, "Fejl", null);
            }
            finally
            {
                // Cleared on every exit so the next timer tick can start a load.
                orderListLoading = false;
                if(onApperingLoadingOverlay)
                {
                    // Only the load started on appearing owns the overlay; resetting the flag
                    // keeps timer loads silent.
                    onApperingLoadingOverlay = false;                    
                    UserDialogs.Instance.HideLoading();
                }
            }
        });
        public ICommand ItemTappedCommand => new Command<object>(async (args) =>
        {
            if (_Navigation == null)
                return;

            var order = args as OrderModelEx;

            // Orders that cannot be cancelled do not open a page.
            if (!order.IsCancelable)
                return;

            // The order is set on the shared view model before the push, so it is in place when
            // the page appears.
            OrderViewModel.Instance.Order = order;
            await _Navigation.PushAsync(OrderPage.Instance);
        });
    }
}
