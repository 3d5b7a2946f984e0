/*
 * Shows a list of strings on one shared page instance; tapping a row stores that row's text and
 * pops the page, and callers read it back through SelectedText. Each time the page appears, the
 * previous pick is cleared.
 */
namespace TaxiApp.Views
{
    using System;
    using System.Collections.Generic;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPage : BasePage
    {
        /// <summary>
        /// Created on first use by Instance and then reused, so all callers share this page and its
        /// selection.
        /// </summary>
        private static ListPage instance;
        private string selectedText;
        private List<string> dataSource;

        public List<string> DataSource
        {
            get => this.dataSource; set
            {
                // List does not override Equals, so only the same list instance skips the
                // notification and rebinding.
                if (Equals(this.dataSource, value))
                    return;
                this.dataSource = value;
                OnPropertyChanged(nameof(DataSource));
                this.listView.ItemsSource = this.dataSource;
            }
        }

        public string SelectedText => this.selectedText;

        

        public ListPage()
        {
            this.InitializeComponent();
            this.Title = "ListPage";
        }

        public static ListPage Instance => instance ?? (instance = new ListPage());

        private async void onItemTapped(object sender, ItemTappedEventArgs args)
        {
            if (args.Item == null)
                return;
            // The text is stored before popping, so it is already set when the page closes.
            this.selectedText = args.Item.ToString(); 
            await Navigation.PopAsync();
            
        }

        public void clear()
        {
            this.selectedText = null;
            this.listView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The instance is reused, so without this a stale pick would carry over into the next
            // visit.
            this.clear();
        }

    }

}
