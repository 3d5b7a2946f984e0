/*
 * Shows the most ordered items from the local order-count store and lets the user pick one of
 * them. The list is loaded in the constructor and queried again each time the view appears, so
 * counts recorded in between are picked up. Tapping an item stores it in SelectedOrderCountItem on
 * the shared instance and pops the page, where other code can read it from Instance.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TaxiApp.Data;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    internal class FavoritesViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created on first read of Instance with no locking.
        /// </summary>
        private static FavoritesViewModel _Instance = null;

        public static FavoritesViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FavoritesViewModel();
                }
                return _Instance;
            }
        }

        private OrderCountItem _SelectedOrderCountItem;

        public OrderCountItem SelectedOrderCountItem
        {
            get { return _SelectedOrderCountItem; }
            set
            {
                if (!object.Equals(_SelectedOrderCountItem, value))
                {
                    _SelectedOrderCountItem = value;
                    OnPropertyChanged();
                }
            }
        }

        public FavoritesViewModel() : base()
        {
            // Loads the list once at construction so it has data before the view first appears.
            Favorites = OrderCountItemDB.Instance.GetTopItems();
        }

        private IEnumerable<OrderCountItem> _Favorites = null;

        public IEnumerable<OrderCountItem> Favorites
        {
            get { return _Favorites; }
            set
            {
                // Interface-typed != compares references, so any different object returned by
                // GetTopItems raises the notification even when its items are the same.
                if (_Favorites != value)
                {
                    _Favorites = value;
                    OnPropertyChanged();
                }
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // Queries the store again so counts changed since the last visit are shown.
            Favorites = OrderCountItemDB.Instance.GetTopItems();
        }

        public ICommand ItemTappedCommand
        {
            get
            {
                return new Command(async (args) =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }

                    // Arguments that are not an OrderCountItem become a null selection, and the
                    // page still pops.
                    SelectedOrderCountItem = args as OrderCountItem;

                    await _Navigation.PopAsync();
                });
            }
        }
    }
}
