using System;
using System.Globalization;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    /// <summary>
    /// Text colour counterpart of the background converter; the states and keys must stay in step
    /// with it so text stays readable on each background.
    /// </summary>
    class VipOrderStateTextColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VipOrderState)
            {
                var vipOrderState = (VipOrderState)value;
                if (targetType == typeof(Color))
                {
                    // Stays empty for any state not named in the switch, which makes the converter
                    // return null.
                    var colorResourceKey = "";

                    switch (vipOrderState)
                    {
                        case VipOrderState.Nothing:
                            colorResourceKey = "VipOrderingRedTxtColor";
                            break;
                        case VipOrderState.Requested:
                            colorResourceKey = "VipOrderingGreenTxtColor";
                            break;
                        case VipOrderState.Ordering:
                            colorResourceKey = "VipOrderingYellowTxtColor";
                            break;
                        case VipOrderState.Cancelled:
                            colorResourceKey = "VipOrderingGreyTxtColor";
                            break;
                        // Performed and rated orders share one colour.
                        case VipOrderState.OrderPerformed:
                        case VipOrderState.OrderRated:
                            colorResourceKey = "VipOrderingBlueTxtColor";
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(colorResourceKey))
                    {
                        // A key missing from the resources leaves color null, so null is returned
                        // instead of an exception.
                        Application.Current.Resources.TryGetValue(colorResourceKey, out var color);
                        if (color != null)
                            return color;
                    }
                    return null;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
