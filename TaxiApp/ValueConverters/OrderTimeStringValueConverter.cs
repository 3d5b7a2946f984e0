/*
 * Formats an order time for display, whether it arrives as a DateTime or as a string. A missing
 * time is shown as the text "Nu". Both inputs end in the same "HH:mm ddd d. MMM yyyy" layout, and
 * other types pass through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    internal class OrderTimeStringValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var DateFormatString = "dd/MM-yyyy HH:mm:ss";
            var nuText = "Nu";
            if (value == null)
            {
                return nuText;
            }
            if (value is DateTime dt)
            {
                // Treats any year before 1971, including default(DateTime) with year 1, as no real
                // time.
                if (dt.Year < 1971)
                {
                    return nuText;
                }

                // This overload uses the thread's current culture for day and month names, not the
                // culture argument.
                return dt.ToString("HH:mm ddd d. MMM yyyy");
            }
            if (value is string dateTimeString)
            {
                if (dateTimeString.Length == 0)
                {
                    return nuText;
                }

                // The string must match "dd/MM-yyyy HH:mm:ss" exactly, for example "07/03-..."
                // with a hyphen before the year.
                var parsed = DateTime.TryParseExact(dateTimeString, DateFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate);
                if (parsed)
                {
                    return parsedDate.ToString("HH:mm ddd d. MMM yyyy");
                }

                // Unparseable text is shown verbatim rather than replaced with "Nu".
                return dateTimeString;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
