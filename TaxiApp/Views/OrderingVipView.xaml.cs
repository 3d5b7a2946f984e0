/*
 * Order-entry page that takes its binding context from the shared OrderingVipViewModel.Instance
 * and exposes three command properties bound by name to view-model properties of the same names.
 * Focusing one of the page's input fields does not allow typing. The handler waits briefly,
 * removes focus from the field, and then runs the matching command if one is bound and can
 * execute. The command bindings are rebuilt whenever the binding context changes, so they always
 * point at the current context.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TaxiApp.ViewModels;
using TaxiApp.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderingVipView : BasePage
    {
        /// <summary>
        /// One-way bindable property that holds the command run when the options field gains focus;
        /// it defaults to null until a binding supplies a value.
        /// </summary>
        public static BindableProperty BeginOptionsSelectionCommandProperty =
            BindableProperty.Create(
                "BeginOptionsSelectionCommand",
                typeof (ICommand),
                typeof (OrderingVipView),
                default(ICommand),
                BindingMode.OneWay);

        /// <summary>
        /// This string is both the binding path used in OnBindingContextChanged and the name passed
        /// to OnPropertyChanged, so it must match a property name on the view model.
        /// </summary>
        public const string BeginOptionsSelectionCommandPropertyName = "BeginOptionsSelectionCommand";

        public ICommand BeginOptionsSelectionCommand
        {
            get { return (ICommand)GetValue(BeginOptionsSelectionCommandProperty); }
            set
            {
                // Assigning the instance already held returns early, so no change notification is
                // raised for it.
                if (Equals(BeginOptionsSelectionCommand, value))
                    return;
                SetValue(BeginOptionsSelectionCommandProperty,
                    value);
                OnPropertyChanged(BeginOptionsSelectionCommandPropertyName);
            }
        }

        public static BindableProperty BeginAccountSelectionCommandProperty =
            BindableProperty.Create(
                "BeginAccountSelectionCommand",
                typeof (ICommand),
                typeof (OrderingVipView),
                default(ICommand),
                BindingMode.OneWay);

        public const string BeginAccountSelectionCommandPropertyName = "BeginAccountSelectionCommand";

        public ICommand BeginAccountSelectionCommand
        {
            get { return (ICommand)GetValue(BeginAccountSelectionCommandProperty); }
            set
            {
                if (Equals(BeginAccountSelectionCommand, value))
                    return;
                SetValue(BeginAccountSelectionCommandProperty,
                    value);
                OnPropertyChanged(BeginAccountSelectionCommandPropertyName);
            }
        }

        public static BindableProperty BeginDestinationAddressSelectionCommandProperty =
            BindableProperty.Create(
                "BeginDestinationAddressSelectionCommand",
                typeof (ICommand),
                typeof (OrderingVipView),
                default(ICommand),
                BindingMode.OneWay);

        public const string BeginDestinationAddressSelectionCommandPropertyName = "BeginDestinationAddressSelectionCommand";

        public ICommand BeginDestinationAddressSelectionCommand
        {
            get { return (ICommand)GetValue(BeginDestinationAddressSelectionCommandProperty); }
            set
            {
                if (Equals(BeginDestinationAddressSelectionCommand, value))
                    return;
                SetValue(BeginDestinationAddressSelectionCommandProperty,
                    value);
                OnPropertyChanged(BeginDestinationAddressSelectionCommandPropertyName);
            }
        }

        public OrderingVipView()
        {
            InitializeComponent();
            // Every page of this type shares one view-model instance, so state set on one page is
            // seen by the others. Assigning the context also triggers OnBindingContextChanged,
            // which creates the command bindings.
            BindingContext = OrderingVipViewModel.Instance;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Each binding is removed before it is set again, so every command property has
            // exactly one binding whose path resolves against the new context.
            RemoveBinding(BeginOptionsSelectionCommandProperty);
            SetBinding(BeginOptionsSelectionCommandProperty,
                new Binding(BeginOptionsSelectionCommandPropertyName));

            RemoveBinding(BeginAccountSelectionCommandProperty);
            SetBinding(BeginAccountSelectionCommandProperty,
                new Binding(BeginAccountSelectionCommandPropertyName));

            RemoveBinding(BeginDestinationAddressSelectionCommandProperty);
            SetBinding(BeginDestinationAddressSelectionCommandProperty,
                new Binding(BeginDestinationAddressSelectionCommandPropertyName));
        }

        protected async void onFocusedEntryAccount(object sender, FocusEventArgs args)
        {
            var entry = sender as Entry;
            // Awaiting the delay lets the focus event handler return before Unfocus is called,
            // rather than removing focus while the focus event is still being raised.
            await Task.Delay(10);
            entry.Unfocus();
            // The command is read after the delay, so whatever value the binding holds at that
            // moment is used. If no command is bound or CanExecute(null) is false, the field
            // simply loses focus.
            var command = BeginAccountSelectionCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected async void onFocusedEditorDestinationAddress(object sender, FocusEventArgs args)
        {
            var editor = sender as Editor;
            await Task.Delay(10);
            // Follows the same pattern as the account field: the editor is unfocused first, and
            // then the destination-address command runs.
            editor.Unfocus();
            var command = BeginDestinationAddressSelectionCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected async void onFocusedEntryQualities(object sender, FocusEventArgs args)
        {
            var entry = sender as Entry;
            await Task.Delay(10);
            // Follows the same pattern: the options field loses focus, and then
            // BeginOptionsSelectionCommand runs if it is present and executable.
            entry.Unfocus();
            var command = BeginOptionsSelectionCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
