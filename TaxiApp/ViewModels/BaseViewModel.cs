using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification, the app's navigation, the view's
    /// appearing state and a one-second timer that runs while the view is shown.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The navigation of the app's main page; App sets it at start.
        /// </summary>
        public static INavigation Navigation { get; set; }

        protected static INavigation _Navigation => Navigation;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsViewActive { get; private set; }

        /// <summary>
        /// Counts the appearances, so a timer started by an earlier one stops by itself.
        /// </summary>
        private int viewActivation;

        public virtual void OnViewAppearing()
        {
            IsViewActive = true;
            var activation = ++viewActivation;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!IsViewActive || activation != viewActivation)
                {
                    return false;
                }
                OnTimer1Sec();
                return true;
            });
        }

        public virtual void OnViewDisappearing()
        {
            IsViewActive = false;
        }

        /// <summary>
        /// Called every second while the view is shown.
        /// </summary>
        public virtual void OnTimer1Sec()
        {
        }

        protected static bool ExistObjectOnNavigationStack(Page page)
        {
            return _Navigation?.NavigationStack.Contains(page) == true;
        }

        /// <summary>
        /// Makes page the new root and pops everything above it.
        /// </summary>
        protected static async Task PopToNewRootAsync(Page page)
        {
            _Navigation.InsertPageBefore(page, _Navigation.NavigationStack.First());
            await _Navigation.PopToRootAsync();
        }
    }
}
