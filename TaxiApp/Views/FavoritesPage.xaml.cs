/*
 * Shows favorites on a Xamarin.Forms page whose BindingContext is the shared FavoritesViewModel
 * instance, and forwards list item taps to a bindable command. The command is rebound to the
 * context's ItemTappedCommand whenever the binding context changes, and the tap handler executes
 * it with the tapped item.
 */
using System.Windows.Input;
using TaxiApp.ViewModels;
using Xamarin.Forms;

namespace TaxiApp.Views
{
    public partial class FavoritesPage : BasePage
    {
        private static FavoritesPage _Instance;
        /// <summary>
        /// Created on first read; later reads return the same page.
        /// </summary>
        public static FavoritesPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new FavoritesPage();
                }
                return _Instance;
            }
        }

        public const string ItemTappedCommandPropertyName = nameof(ItemTappedCommand);
        public static BindableProperty ItemTappedCommandProperty = BindableProperty.Create(propertyName: nameof(ItemTappedCommand), returnType: typeof(ICommand), declaringType: typeof(FavoritesPage), defaultValue: default(ICommand), defaultBindingMode: BindingMode.TwoWay);
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Removing first leaves a single binding to ItemTappedCommand on the current context.
            RemoveBinding(ItemTappedCommandProperty);
            SetBinding(ItemTappedCommandProperty, new Binding(ItemTappedCommandPropertyName));
        }
        public ICommand ItemTappedCommand
        {
            set
            {
                if (Equals(ItemTappedCommand, value))
                {
                    return;
                }

                SetValue(ItemTappedCommandProperty, value);
                OnPropertyChanged(ItemTappedCommandPropertyName);
            }
            get => (ICommand)GetValue(ItemTappedCommandProperty);
        }

        public FavoritesPage()
        {
            InitializeComponent();
            BindingContext = FavoritesViewModel.Instance;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
           var cmd = ItemTappedCommand;
            // Comparing with true skips the tap when no command is set or CanExecute rejects the
            // item.
            if (cmd?.CanExecute(args.Item) == true)
            {
                cmd.Execute(args.Item);
            }
        }
    }
}
