/*
 * Code-behind for an address-entry page whose binding context is the shared EnterAddressViewModel
 * instance. When the page appears with a street chosen but no house number, focus moves to the
 * house-number entry. Focusing the street entry drops focus and runs the street-selection command,
 * which is bound from the view-model's property of the same name.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TaxiApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterAddressView : BasePage {

    
        /// <summary>
        /// Built on first read of Instance and reused afterwards.
        /// </summary>
        static EnterAddressView instance;
        public static EnterAddressView Instance {
            get {
                if (instance == null) {
                    instance = new EnterAddressView();
                }
                return instance;
            }
        }
        public EnterAddressView() {
            InitializeComponent();
            BindingContext = EnterAddressViewModel.Instance;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            var vm = (BindingContext as EnterAddressViewModel);
            // A null view-model or address fails the inner check. For example, a street "Main"
            // with a blank house number focuses entryHouseNumber.
            if (string.IsNullOrWhiteSpace(vm?.SelectedAddress?.HouseNumber)) {
                if (!string.IsNullOrWhiteSpace(vm?.SelectedAddress?.StreetName)) {
                    entryHouseNumber.Focus();
                }
            }
        }
        public const string BeginStreetSelectionCommandPropertyName = "BeginStreetSelectionCommand";

        public static BindableProperty BeginStreetSelectionCommandProperty =
            BindableProperty.Create(BeginStreetSelectionCommandPropertyName,
                typeof(ICommand),
                typeof(EnterAddressView),
                null,
                BindingMode.OneWay);


        public ICommand BeginStreetSelectionCommand
        {
            get { return (ICommand)GetValue(BeginStreetSelectionCommandProperty); }
            set
            {
                // Assigning the same command again skips SetValue and the change notification.
                if (object.Equals(BeginStreetSelectionCommand, value))
                {
                    return;
                }
                SetValue(BeginStreetSelectionCommandProperty, value);
                OnPropertyChanged(BeginStreetSelectionCommandPropertyName);

            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Removing the old binding first means each new context binds to its own
            // BeginStreetSelectionCommand.
            RemoveBinding(BeginStreetSelectionCommandProperty);
            SetBinding(BeginStreetSelectionCommandProperty, new Binding(BeginStreetSelectionCommandPropertyName));

        }

        protected async void onFocusedEntryStreet(object sender, FocusEventArgs args) {
            var entry = (sender as Entry);
            // Unfocus waits 10 ms, so it runs after the focus event has finished rather than
            // inside it.
            await Task.Delay(10);
            entry.Unfocus();
            var cmd = BeginStreetSelectionCommand; 
            // The command runs only when bound and CanExecute(null) allows it.
            if (cmd != null && cmd.CanExecute(null)) {
                cmd.Execute(null);
            }
        }
    }
}
