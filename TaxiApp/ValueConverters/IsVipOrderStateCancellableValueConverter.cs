/*
 * Converts a VipOrderState into a bool saying whether the order can still be cancelled, for use in
 * a binding. The answer is true only for the four states in the static list, and any input that is
 * not a VipOrderState, or a target that is not bool, passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.ValueConverters
{
    class IsVipOrderStateCancellableValueConverter : IValueConverter
    {
        /// <summary>
        /// States in which cancelling is allowed; any state left out of this list converts to
        /// false.
        /// </summary>
        static List<VipOrderState> cancellableStates = new List<VipOrderState>
        {
            VipOrderState.VehicleNearby,
            VipOrderState.VehicleAssigned,
            VipOrderState.SearchingForVehicle,
            VipOrderState.ScheduledToFuture,
        };
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VipOrderState)
            {
                var vipOrderState = (VipOrderState)value;
                if (targetType == typeof(bool))
                {
                    return cancellableStates.Any(s => s == vipOrderState);
                }
            }

            // Reached for non-VipOrderState input or a non-bool target; the original value is
            // returned as is.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because any call back to the source
            // throws.
            throw new NotImplementedException();
        }
    }
}
