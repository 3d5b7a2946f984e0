using System;
using System.Globalization;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    /// <summary>
    /// Hands a list's ItemSelected event on to a command as the selected item.
    /// </summary>
    class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as SelectedItemChangedEventArgs)?.SelectedItem;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
