/*
 * Plain settings for a two-button dialog. It holds a title, an image, a message and, for each
 * bottom button, its text, text color, background color and image file, plus the command to run
 * when that button is selected.
 */
using System.Windows.Input;

namespace TaxiApp.Models
{
    internal class GenericDialogConfig
    {
        public string Title { get; set; }
        public string ImageFile { get; set; }
        public string Message { get; set; }
        public string BottomLeftButtonText { get; set; }
        public string BottomRightButtonText { get; set; }
        public string BottomLeftButtonTextColor { get; set; }
        public string BottomRightButtonTextColor { get; set; }
        public string BottomLeftButtonBackgroundColor { get; set; }
        public string BottomRightButtonBackgroundColor { get; set; }
        public string BottomLeftButtonImageFile { get; set; }
        public string BottomRightButtonImageFile { get; set; }
        public ICommand BottomLeftButtonOnSelectedCommand { get; set; }
        public ICommand BottomRightButtonOnSelectedCommand { get; set; }
    }
}
