using System;
using System.Globalization;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    /// <summary>
    /// Hands a list's ItemTapped event on to a command as the tapped item.
    /// </summary>
    class ItemTappedEventArgsToSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
