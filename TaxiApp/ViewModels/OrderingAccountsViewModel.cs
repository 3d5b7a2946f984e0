/*
 * Lets the user pick one VIP account from the accounts in the current settings. The list is read
 * again on each appearance and falls back to an empty list when the settings, the VIP section or
 * its accounts are missing. The select command stores the picked item on the shared instance and
 * pops the page, and ClearAll drops the selection before a new choice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using TaxiApp.Models;
using TaxiApp.Services;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    class OrderingAccountsViewModel : BaseViewModel
    {
        /// <summary>
        /// Lazily created on first read of Instance with no locking.
        /// </summary>
        private static OrderingAccountsViewModel _Instance = null;

        public static OrderingAccountsViewModel Instance 
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new OrderingAccountsViewModel();
                }
                return _Instance;
            }
        }

        private List<AccountModel> _Accounts;

        public List<AccountModel> Accounts
        {
            get { return _Accounts; }
            set
            {
                if (!object.Equals(_Accounts, value))
                {
                    _Accounts = value;
                    OnPropertyChanged();
                }
            }
        }

        private AccountModel _SelectedAccount;

        public AccountModel SelectedAccount
        {
            get { return _SelectedAccount; }
            set
            {
                if (!object.Equals(_SelectedAccount, value))
                {
                    _SelectedAccount = value;
                    OnPropertyChanged();
                }
            }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // The fallback keeps Accounts non-null, so the list is empty rather than null when
            // nothing is configured.
            Accounts = TaxiAppSettingsService.TaxiAppSettings?.Vip?.Accounts ?? new List<AccountModel>();
        }

        public void ClearAll()
        {
            // Only the selection is reset; Accounts is refilled on the next appearance.
            SelectedAccount = null;
        }

        public ICommand BeginSelectedCommand
        {
            get
            {
                return new Command(async (selectedItem) =>
                {
                    if (_Navigation == null)
                    {
                        return;
                    }
                    try
                    {
                        // The as cast does not throw; an item that is not an AccountModel sets the
                        // selection to null.
                        SelectedAccount = selectedItem as AccountModel;
                    }
                    catch (Exception)
                    {
                    }

                    // The page pops whether or not the tapped item was an account.
                    await _Navigation.PopAsync(animated: true).ConfigureAwait(false);
                });
            }
        }
    }
}
