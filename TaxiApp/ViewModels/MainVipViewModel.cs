/*
 * Backs the VIP start screen: it keeps a list of VIP orders from the VIP orders proxy and
 * refreshes it on appearance, on every second timer tick, and through an explicit refresh command.
 * Appearance and the refresh command pass true to the proxy, while the timer passes false. Tapping
 * an order opens its detail view only when the converter reports its state as cancellable.
 * Starting a new VIP order resets the shared VIP request and the three ordering view models before
 * pushing the ordering view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using TaxiApp.Extensions;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.ValueConverters;
using TaxiApp.Views;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    public class MainVipViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created on first read of Instance with no locking.
        /// </summary>
        private static MainVipViewModel _Instance = null;

        public static MainVipViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MainVipViewModel();
                }
                return _Instance;
            }
        }

        private bool _IsRefreshingOrders = false;

        public bool IsRefreshingOrders
        {
            get { return _IsRefreshingOrders; }
            set
            {
                if (_IsRefreshingOrders != value)
                {
                    _IsRefreshingOrders = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Replaced as a whole on each reload; object.Equals on a List compares references, so each
        /// new list raises the notification.
        /// </summary>
        private List<VipOrderModel> _VipOrders;

        public List<VipOrderModel> VipOrders
        {
            get { return _VipOrders; }
            set
            {
                if (!object.Equals(_VipOrders, value))
                {
                    _VipOrders = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Both commands are built once in the constructor and kept, unlike the getter-built
        /// commands, which are created anew on each read.
        /// </summary>
        private ICommand _VipOrderTappedCommand;

        public ICommand VipOrderTappedCommand
        {
            get { return _VipOrderTappedCommand; }
            private set
            {
                if (!object.Equals(_VipOrderTappedCommand, value))
                {
                    _VipOrderTappedCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private ICommand _ReloadVipOrdersCommand;

        public ICommand ReloadVipOrdersCommand
        {
            get { return _ReloadVipOrdersCommand; }
            private set
            {
                if (!object.Equals(_ReloadVipOrdersCommand, value))
                {
                    _ReloadVipOrdersCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        public MainVipViewModel() : base()
        {
            // With ConfigureAwait(false), code after the await may continue on a thread other than
            // the one that ran the command.
            VipOrderTappedCommand = new Command<VipOrderModel>(async (vipOrder) => { await VipOrderTapped(vipOrder).ConfigureAwait(false); });
            ReloadVipOrdersCommand = new Command<bool>(async (forceReload) =>
            {
                var orders = await VipOrdersProxy.Instance.GetProxy(forceReload).ConfigureAwait(false);
                // After ConfigureAwait(false), this setter and its PropertyChanged may run off the
                // thread that started the reload.
                VipOrders = orders;
            });
        }

        /// <summary>
        /// Counts OnTimer1Sec calls; only even counts reload, so calls 1 to 4 reload on calls 2 and
        /// 4, about every two seconds if ticks are one second apart.
        /// </summary>
        private int timerCounter = 0;

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // Appearance passes true, while the timer passes false.
            if (ReloadVipOrdersCommand.CanExecute(true))
            {
                ReloadVipOrdersCommand.Execute(true);
            }
        }

        public override void OnTimer1Sec()
        {
            base.OnTimer1Sec();

            timerCounter++;
            if (timerCounter % 2 == 0)
            {
                if (ReloadVipOrdersCommand.CanExecute(false))
                {
                    ReloadVipOrdersCommand.Execute(false);
                }
            }
        }

        public ICommand BeginNewVipOrderCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }

                    // Resets the shared VIP insert request so the new order starts from cleared
                    // fields.
                    VipOrderInsertRequestExtension.ClearAll(VipOrderInsertRequestSingleton.Instance);

                    OrderingOptionsViewModel.Instance.ClearAll();
                    EnterAddressViewModel.Instance.ClearAll();
                    OrderingVipViewModel.Instance.ClearAll();

                    await _Navigation.PushAsync(new OrderingVipView());
                });
            }
        }

        private async Task VipOrderTapped(VipOrderModel vipOrder)
        {
            if (_Navigation == null)
            {
                return;
            }

            // A null order is treated as OrderCanceled. The detail view opens only when the converter
            // reports the state as cancellable.
            var cvt = new IsVipOrderStateCancellableValueConverter();
            if (!((bool)cvt.Convert(vipOrder?.VipOrderState ?? VipOrderState.OrderCanceled,
                typeof(bool), null, null)))
            {
                return;
            }

            // The detail view gets a new view model wrapping the tapped order.
            await _Navigation.PushAsync(new VipOrderView(new VipOrderViewModel(vipOrder))).ConfigureAwait(false);
        }

        public ICommand RefreshOrdersCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // The flag is raised before the fetch and cleared in finally, so it drops
                        // even when the fetch fails.
                        IsRefreshingOrders = true;
                        var orders = await VipOrdersProxy.Instance.GetProxy(true).ConfigureAwait(false);
                        VipOrders = orders;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        IsRefreshingOrders = false;
                    }
                });
            }
        }
    }
}
