/*
 * Frees image sources when the page disappears and reloads them from file when it appears, also
 * passing both events to a BaseViewModel binding context if there is one. The file paths are
 * recorded once, when the page gets a parent, from the images' sources at that time.
 */
using System.Collections.Generic;
using TaxiApp.ViewModels;
using Xamarin.Forms;

namespace TaxiApp.Views
{
    public partial class BasePage : ContentPage
    {
        /// <summary>
        /// One path per entry of images at the same index, or empty where that image had no source.
        /// </summary>
        protected List<string> imageFiles = new List<string>();
        protected List<Image> images = new List<Image>();

        public BasePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = BindingContext as BaseViewModel;
            vm?.OnViewAppearing();

            ImagesLoad();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var vm = BindingContext as BaseViewModel;
            vm?.OnViewDisappearing();

            ImagesClear();
        }

        public void ImagesClear()
        {
            foreach (var item in images)
            {
                item.Source = null;
            }
        }

        public void ImagesLoad()
        {
            // If the two lists differ in length, nothing is restored.
            if (imageFiles.Count != images.Count) return;

            for (var i = 0; i < images.Count; i++)
            {
                // Images that still have a source are skipped.
                if (images[i].Source != null) continue;
                if (string.IsNullOrEmpty(imageFiles[i])) continue;

                images[i].Source = ImageSource.FromFile(imageFiles[i]);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Paths are recorded only while the list is empty, so later Source changes are not
            // picked up.
            if (imageFiles.Count > 0) return;

            for (var i = 0; i < images.Count; i++)
            {
                imageFiles.Add(images[i].Source != null ? ((FileImageSource)images[i].Source).File : "");
            }
        }
    }
}
