/*
 * Shows a list of accounts whose tap action comes from the shared OrderingAccountsViewModel
 * instance set as binding context. Each time the context changes, BeginSelectedCommand is rebound
 * to the context's property of the same name. A tapped item is passed to that command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using TaxiApp.Models;
using TaxiApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TaxiApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderingAccountsView : BasePage
    {
        public OrderingAccountsView()
        {
            InitializeComponent();
            // Every page created here shares the single view model instance rather than getting
            // its own.
            BindingContext = OrderingAccountsViewModel.Instance;
        }

        #region Properties

        public const string BeginSelectedCommandPropertyName = "BeginSelectedCommand";
        public static BindableProperty BeginSelectedCommandProperty = BindableProperty.Create(BeginSelectedCommandPropertyName, typeof(ICommand), typeof(OrderingAccountsView), default(ICommand), defaultBindingMode: BindingMode.OneWay);
        public ICommand BeginSelectedCommand
        {
            get { return (ICommand)GetValue(BeginSelectedCommandProperty); }
            set
            {
                // Equal values return early, so no redundant change notification is raised.
                if (Equals(BeginSelectedCommand, value))
                    return;

                SetValue(BeginSelectedCommandProperty, value); OnPropertyChanged(BeginSelectedCommandPropertyName);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Clears the old binding before binding the command path against the new context.
            RemoveBinding(BeginSelectedCommandProperty);
            SetBinding(BeginSelectedCommandProperty, new Binding(BeginSelectedCommandPropertyName));
        }

        private static OrderingAccountsView instance;

        /// <summary>
        /// The page is created on first access and the same instance is returned afterwards.
        /// </summary>
        public static OrderingAccountsView Instance
        {
            get
            {
                if (instance == null)
                    instance = new OrderingAccountsView();

                return instance;
            }
        }

        private ObservableCollection<AccountModel> items;
        public ObservableCollection<AccountModel> Items
        {
            get { return items; }
            set
            {
                if (Equals(items, value))
                    return;

                items = value;
                OnPropertyChanged("Items");
            }
        }

        #endregion

        #region Events

        private async void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted.
            listView.SelectedItem = null;

            var command = BeginSelectedCommand;
            // A missing command, or one that refuses the item, makes the tap do nothing.
            if (command != null && command.CanExecute(e.Item))
                command.Execute(e.Item);
        }

        #endregion

    }
}
