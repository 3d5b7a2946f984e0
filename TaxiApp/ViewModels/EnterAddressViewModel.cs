/*
 * Holds the state of one address entry: the chosen street match plus two flags telling whether the
 * house number passed verification or was rejected. One lazily created instance is shared, and the
 * new-order commands in MainViewModel and MainVipViewModel reset it through ClearAll before
 * pushing an ordering page. BeginStreetSelectionCommand pushes a search page and hands it
 * SearchAddressSelectedCommand as the callback, which stores the match, clears both flags and pops
 * back. HouseNumberCompletedCommand then sends SelectedAddress to the verification proxy and sets
 * the flags from the result, and CompleteAddressSelectedCommand only pops the page.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Dalmeren.Gis.Models;
using TaxiApp.Data;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.Views;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    public class EnterAddressViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created on first read of Instance with no locking; the constructor is public, so
        /// separate instances can still be made.
        /// </summary>
        private static EnterAddressViewModel _Instance = null;

        public static EnterAddressViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new EnterAddressViewModel();
                }
                return _Instance;
            }
        }

        private bool _AddressComplete = false;

        public bool AddressComplete
        {
            get { return _AddressComplete; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value again
                // notifies nobody.
                if (_AddressComplete != value)
                {
                    _AddressComplete = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _InvalidAddress = false;

        public bool InvalidAddress
        {
            get { return _InvalidAddress; }
            set
            {
                if (_InvalidAddress != value)
                {
                    _InvalidAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts as an empty match rather than null, and ClearAll restores that same empty match.
        /// </summary>
        private GeoPoiAddressMatch _SelectedAddress = new GeoPoiAddressMatch();

        public GeoPoiAddressMatch SelectedAddress
        {
            get { return _SelectedAddress; }
            set
            {
                // Object.Equals uses the match type's own Equals, which is reference equality
                // unless that type overrides it.
                if (!Object.Equals(_SelectedAddress, value))
                {
                    _SelectedAddress = value;
                    OnPropertyChanged();
                }
            }
        }

        public EnterAddressViewModel() : base()
        {
        }

        /// <summary>
        /// Returns the instance to the state of a fresh object, so a new order does not inherit the
        /// previous street or verification result.
        /// </summary>
        public void ClearAll()
        {
            AddressComplete = false;
            InvalidAddress = false;
            SelectedAddress = new GeoPoiAddressMatch();
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }

        public ICommand BeginStreetSelectionCommand
        {
            get
            {
                // Each read of the property builds a new Command, so no command object is kept
                // between reads.
                return new Command(async () =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }
                    // Passing SearchAddressSelectedCommand lets the search page report the chosen
                    // match back to this shared instance.
                    await _Navigation.PushAsync(new SearchAddressPage(new SearchAddressViewModel(SearchAddressSelectedCommand)));
                });
            }
        }

        public ICommand SearchAddressSelectedCommand
        {
            get
            {
                return new Command( async (args) =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }

                    // The as cast yields null when args is not a GeoPoiAddressMatch, so
                    // SelectedAddress can become null here.
                    SelectedAddress = args as GeoPoiAddressMatch;
                    // A newly picked street makes any earlier verification meaningless, so both
                    // flags go back to false.
                    InvalidAddress = false;
                    AddressComplete = false;

                    await _Navigation.PopAsync();
                });
            }
        }

        public ICommand HouseNumberCompletedCommand
        {
            get
            {
                return new Command(async (args) =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }

                    UserDialogs.Instance.ShowLoading(string.Empty, MaskType.Black);
                    var result = await VerificationProxy.Instance.UpdateVerifiedAdressAsync(SelectedAddress);
                    UserDialogs.Instance.HideLoading();

                    // Only the InvalidAddress state counts as failure; any other verification
                    // state sets AddressComplete to true and InvalidAddress to false.
                    InvalidAddress = result.VerificationState == AddressVerificationState.InvalidAddress;
                    AddressComplete = !InvalidAddress;
                });
            }
        }

        public ICommand CompleteAddressSelectedCommand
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
    }
}
