/*
 * Shows quality options in a list whose binding context is the shared ordering-options view model.
 * Tapping a row flips its Selected flag and rebinds the list so the rows redraw.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using TaxiApp.Models;
using TaxiApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderingOptionsPage : BasePage
    {
        static OrderingOptionsPage instance;
        /// <summary>
        /// Created on first read and reused afterwards, though the public constructor can still
        /// make other pages.
        /// </summary>
        public static OrderingOptionsPage Instance
        {
            get
            {
                if (instance == null)
                    instance = new OrderingOptionsPage();
                return instance;
            }
        }

        public OrderingOptionsPage()
        {
            InitializeComponent();
            BindingContext = OrderingOptionsViewModel.Instance;
        }

        ObservableCollection<SelectQuality> ds;
        public ObservableCollection<SelectQuality> Items
        {
            get
            {
                return ds;
            }
            set
            {
                // Assigning the same collection again raises no change notification.
                if (object.Equals(ds, value))
                    return;

                ds = value;
                OnPropertyChanged();
            }
        }

        async void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not SelectQuality are ignored.
            if (!(e.Item is SelectQuality quality))
                return;

            quality.Selected = !quality.Selected;

            var objects = listView.ItemsSource;
            // Setting the source to null and back makes the list rebuild its rows from the same
            // collection, showing the toggled flag.
            listView.ItemsSource = null;
            listView.ItemsSource = objects;
        }
    }
}
