/*
 * Mirrors five selection commands and a completion flag from whatever view model is the binding
 * context, by rebinding each bindable property to the same-named view-model property whenever the
 * context changes. When a selection entry gains focus, its handler waits briefly, drops focus and
 * runs the matching command if it can execute. The entry therefore acts as a trigger that starts a
 * selection rather than as a text field. When the page appears with the flag set, focus moves to
 * entryHouseNumber instead.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderingPage : BasePage
	{
		/// <summary>
		/// Each command property is TwoWay with a null default. Its paired name constant is reused
		/// as the binding path in OnBindingContextChanged, so the view model must expose a property
		/// with exactly that name.
		/// </summary>
		public static BindableProperty BeginPoiNameSelectionCommandProperty = BindableProperty.Create(nameof(BeginPoiNameSelectionCommand), typeof(ICommand), typeof(OrderingPage), null, BindingMode.TwoWay);
        public const string BeginPoiNameSelectionCommandPropertyName = nameof(BeginPoiNameSelectionCommand);
		public static BindableProperty BeginOptionsSelectionCommandProperty = BindableProperty.Create(nameof(BeginOptionsSelectionCommand), typeof(ICommand), typeof(OrderingPage), null, BindingMode.TwoWay);
		public const string BeginOptionsSelectionCommandPropertyName = nameof(BeginOptionsSelectionCommand);
		public static BindableProperty BeginCitySelectionCommandProperty = BindableProperty.Create(nameof(BeginCitySelectionCommand), typeof(ICommand), typeof(OrderingPage), null, BindingMode.TwoWay);
		public const string BeginCitySelectionCommandPropertyName = nameof(BeginCitySelectionCommand);
		public static BindableProperty BeginPostalCodeSelectionCommandProperty = BindableProperty.Create(nameof(BeginPostalCodeSelectionCommand), typeof(ICommand), typeof(OrderingPage), null, BindingMode.TwoWay);
		public const string BeginPostalCodeSelectionCommandPropertyName = nameof(BeginPostalCodeSelectionCommand);
		public static BindableProperty BeginStreetSelectionCommandProperty = BindableProperty.Create(nameof(BeginStreetSelectionCommand), typeof(ICommand), typeof(OrderingPage), null, BindingMode.TwoWay);
		public const string BeginStreetSelectionCommandPropertyName = nameof(BeginStreetSelectionCommand);

        /// <summary>
        /// Defaults to false, so OnAppearing leaves focus alone until a binding supplies true.
        /// </summary>
        public static BindableProperty OrderCompleteExceptHouseNumberProperty = BindableProperty.Create(nameof(OrderCompleteExceptHouseNumber), typeof(bool), typeof(OrderingPage), false, BindingMode.TwoWay);
        public const string OrderCompleteExceptHouseNumberPropertyName = nameof(OrderCompleteExceptHouseNumber);
        public bool OrderCompleteExceptHouseNumber
        {
            get => (bool)GetValue(OrderCompleteExceptHouseNumberProperty);
            set
            {
                // Returning early on an equal value keeps a code assignment of the same flag from
                // raising a change notification.
                if (OrderCompleteExceptHouseNumber == value)
                    return;
                SetValue(OrderCompleteExceptHouseNumberProperty, value);
                OnPropertyChanged(OrderCompleteExceptHouseNumberPropertyName);
            }
        }

        /// <summary>
        /// The view model is typed as object, so any object whose property names match the name
        /// constants can drive the page. Assigning BindingContext after InitializeComponent lets
        /// OnBindingContextChanged create the bindings once the XAML elements exist.
        /// </summary>
        public OrderingPage (object viewModel)
		{
			InitializeComponent ();

            BindingContext = viewModel;
        }

		/// <summary>
		/// Bindings write through SetValue on the bindable property and do not pass through this
		/// wrapper. The equality guard below therefore only affects assignments made in code.
		/// </summary>
		public ICommand BeginStreetSelectionCommand
		{
			get => (ICommand)GetValue(BeginStreetSelectionCommandProperty);
			set
			{
				// The static Equals handles null on either side, so clearing an unset command
				// returns early.
				if (Equals(BeginStreetSelectionCommand, value))
					return;
				SetValue(BeginStreetSelectionCommandProperty, value);
				OnPropertyChanged(OrderingPage.BeginStreetSelectionCommandPropertyName);
			}
		}

		public ICommand BeginPostalCodeSelectionCommand
		{
			get => (ICommand)GetValue(BeginPostalCodeSelectionCommandProperty);
			set
			{
				if (Equals(BeginPostalCodeSelectionCommand, value))
					return;
				SetValue(BeginPostalCodeSelectionCommandProperty, value);
				OnPropertyChanged(OrderingPage.BeginPostalCodeSelectionCommandPropertyName);
			}
		}

		public ICommand BeginCitySelectionCommand
		{
			get => (ICommand)GetValue(BeginCitySelectionCommandProperty);
			set
			{
				if (Equals(BeginCitySelectionCommand, value))
					return;
				SetValue(BeginCitySelectionCommandProperty, value);
				OnPropertyChanged(OrderingPage.BeginCitySelectionCommandPropertyName);
			}
		}

		public ICommand BeginOptionsSelectionCommand
		{
			get => (ICommand)GetValue(BeginOptionsSelectionCommandProperty);
			set
			{
				if (Equals(BeginOptionsSelectionCommand, value))
					return;
				SetValue(BeginOptionsSelectionCommandProperty, value);
				OnPropertyChanged(OrderingPage.BeginOptionsSelectionCommandPropertyName);
			}
		}

		public ICommand BeginPoiNameSelectionCommand
		{
			get => (ICommand)GetValue(BeginPoiNameSelectionCommandProperty);
			set
			{
				if (Equals(BeginPoiNameSelectionCommand, value))
					return;
				SetValue(BeginPoiNameSelectionCommandProperty, value);
				OnPropertyChanged(OrderingPage.BeginPoiNameSelectionCommandPropertyName);
			}
		}

		/// <summary>
		/// Each property first has its old binding removed and then gets a fresh one. This leaves
		/// exactly one binding per property after every context change. A binding with only a path
		/// and no source resolves against the new BindingContext.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			RemoveBinding(BeginPoiNameSelectionCommandProperty);
			SetBinding(BeginPoiNameSelectionCommandProperty, new Binding(BeginPoiNameSelectionCommandPropertyName));

			RemoveBinding(BeginStreetSelectionCommandProperty);
			SetBinding(BeginStreetSelectionCommandProperty, new Binding(BeginStreetSelectionCommandPropertyName));

			RemoveBinding(BeginPostalCodeSelectionCommandProperty);
			SetBinding(BeginPostalCodeSelectionCommandProperty, new Binding(BeginPostalCodeSelectionCommandPropertyName));

			RemoveBinding(BeginCitySelectionCommandProperty);
			SetBinding(BeginCitySelectionCommandProperty, new Binding(BeginCitySelectionCommandPropertyName));

			RemoveBinding(BeginOptionsSelectionCommandProperty);
			SetBinding(BeginOptionsSelectionCommandProperty, new Binding(BeginOptionsSelectionCommandPropertyName));

            RemoveBinding(OrderCompleteExceptHouseNumberProperty);
            SetBinding(OrderCompleteExceptHouseNumberProperty, new Binding(OrderCompleteExceptHouseNumberPropertyName));
        }

        protected async void onFocusedEntryStreet(object sender, FocusEventArgs args)
		{
			var callerControl = sender as Entry;

            // this is a fix to avoid hiding OS dialog box after its displaying, otherwise only cursor is displayed in the Entry
            await System.Threading.Tasks.Task.Delay (10);
			// Dropping focus means a later tap on the same entry raises Focused again, so the
			// selection can be restarted every time.
			callerControl.Unfocus();

			// The command is read after the await, so it uses whatever is bound at that moment. A
			// null command, or one whose CanExecute(null) is false, leaves the tap without effect.
			var cmd = BeginStreetSelectionCommand;
			if (cmd != null && cmd.CanExecute(null))
				cmd.Execute(null);
		}

		/// <summary>
		/// Same delay, unfocus and guarded execute sequence as the street handler, routed to the
		/// postal code command.
		/// </summary>
		protected async void onFocusedEntryPostalCode(object sender, FocusEventArgs args)
		{
			var callerControl = sender as Entry;

			// this is a fix to avoid hiding OS dialog box after its displaying, otherwise only cursor is displayed in the Entry
			await System.Threading.Tasks.Task.Delay (10);
			callerControl.Unfocus();

            var cmd = BeginPostalCodeSelectionCommand;
			if (cmd != null && cmd.CanExecute(null))
				cmd.Execute(null);
		}

		/// <summary>
		/// Same sequence, routed to the city command.
		/// </summary>
		protected async void onFocusedEntryCity(object sender, FocusEventArgs args)
		{
			var callerControl = sender as Entry;

			// this is a fix to avoid hiding OS dialog box after its displaying, otherwise only cursor is displayed in the Entry
			await System.Threading.Tasks.Task.Delay (10);
			callerControl.Unfocus();

			var cmd = BeginCitySelectionCommand;
			if (cmd != null && cmd.CanExecute(null))
				cmd.Execute(null);
		}

		/// <summary>
		/// Same sequence, routed to the POI name command.
		/// </summary>
		protected async void onFocusedEntryPoiName(object sender, FocusEventArgs args)
		{
			var callerControl = sender as Entry;

			// this is a fix to avoid hiding OS dialog box after its displaying, otherwise only cursor is displayed in the Entry
			await System.Threading.Tasks.Task.Delay (10);
			callerControl.Unfocus();

			var cmd = BeginPoiNameSelectionCommand;
			if (cmd != null && cmd.CanExecute(null))
				cmd.Execute(null);
		}

		/// <summary>
		/// Same sequence, routed to the options command.
		/// </summary>
		protected async void onFocusedEntryOptions(object sender, FocusEventArgs args)
		{
			var callerControl = sender as Entry;

			// this is a fix to avoid hiding OS dialog box after its displaying, otherwise only cursor is displayed in the Entry
			await System.Threading.Tasks.Task.Delay (10);
			callerControl.Unfocus();

			var cmd = BeginOptionsSelectionCommand;
			if (cmd != null && cmd.CanExecute(null))
				cmd.Execute(null);
		}

        /// <summary>
        /// OnAppearing runs on every appearance, not only the first. So each return to the page
        /// while the flag is true puts focus back on entryHouseNumber.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (OrderCompleteExceptHouseNumber)
                entryHouseNumber.Focus();
        }
	}
}
