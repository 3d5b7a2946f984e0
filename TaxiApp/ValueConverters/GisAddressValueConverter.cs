/*
 * Value converter for bindings that show a GeoPoiAddress as text via AddressToStringAdapter; any
 * other value reaches the adapter as null. ConvertBack throws NotImplementedException, so the
 * converter suits one-way bindings only.
 */
using System;
using System.Globalization;
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Models;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    /// <summary>
    /// Shows a GIS address as one line of text.
    /// </summary>
    class GisAddressValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return AddressToStringAdapter.ToString(value as GeoPoiAddress);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
