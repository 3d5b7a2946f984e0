using System;
using System.Globalization;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    /// <summary>
    /// True gives a star column or row, false hides it with a length of 0.
    /// </summary>
    class GridLengthStarOrZeroValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
