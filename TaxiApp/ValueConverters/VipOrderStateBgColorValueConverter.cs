/*
 * Chooses a background colour for a VipOrderState by mapping the state to a resource key. It then
 * looks that key up in the application's resource dictionary. Six states map to five keys, because
 * processed and cancelled orders share the blue key. A missing resource, an unlisted state, a
 * wrong target type or a non-state input yields null.
 */
using System;
using System.Globalization;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    class VipOrderStateBgColorValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VipOrderState)
            {
                var vipOrderState = (VipOrderState)value;
                // Non-Color targets get null here, not the input value.
                if (targetType == typeof(Color))
                {
                    // The key stays empty for any state not named in the switch, and the check
                    // below then skips the lookup.
                    var colorResourceKey = "";

                    switch (vipOrderState)
                    {
                        case VipOrderState.VehicleNearby:
                            colorResourceKey = "VipOrderingRedBgColor";
                            break;
                        case VipOrderState.VehicleAssigned:
                            colorResourceKey = "VipOrderingGreenBgColor";
                            break;
                        case VipOrderState.SearchingForVehicle:
                            colorResourceKey = "VipOrderingYellowBgColor";
                            break;
                        case VipOrderState.ScheduledToFuture:
                            colorResourceKey = "VipOrderingGreyBgColor";
                            break;
                        // Processed and cancelled orders share one colour.
                        case VipOrderState.OrderProcessed:
                        case VipOrderState.OrderCanceled:
                            colorResourceKey = "VipOrderingBlueBgColor";
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(colorResourceKey))
                    {
                        // If the key is absent, TryGetValue leaves color null, so the method
                        // returns null instead of throwing.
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
            // Only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
