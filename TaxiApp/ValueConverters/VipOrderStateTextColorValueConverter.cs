/*
 * Chooses a text colour for a VipOrderState from application resources. It pairs with the
 * background converter through matching colour names, such as Red, Green, Yellow, Grey and Blue
 * with the TxtColor suffix. The state is mapped to a key and the key is looked up with
 * TryGetValue. Null is returned for unlisted states, missing resources, a non-Color target or a
 * non-state input.
 */
using System;
using System.Globalization;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    class VipOrderStateTextColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VipOrderState)
            {
                var vipOrderState = (VipOrderState)value;
                // A target other than Color returns null.
                if (targetType == typeof(Color))
                {
                    // An empty key marks a state with no text colour and skips the lookup.
                    var colorResourceKey = "";

                    switch (vipOrderState)
                    {
                        case VipOrderState.VehicleNearby:
                            colorResourceKey = "VipOrderingRedTxtColor";
                            break;
                        case VipOrderState.VehicleAssigned:
                            colorResourceKey = "VipOrderingGreenTxtColor";
                            break;
                        case VipOrderState.SearchingForVehicle:
                            colorResourceKey = "VipOrderingYellowTxtColor";
                            break;
                        case VipOrderState.ScheduledToFuture:
                            colorResourceKey = "VipOrderingGreyTxtColor";
                            break;
                        // Processed and cancelled orders share one colour.
                        case VipOrderState.OrderProcessed:
                        case VipOrderState.OrderCanceled:
                            colorResourceKey = "VipOrderingBlueTxtColor";
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(colorResourceKey))
                    {
                        // A missing resource leaves color null, so the binding receives null
                        // rather than an exception.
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
            // Converting back is not supported and throws.
            throw new NotImplementedException();
        }
    }
}
