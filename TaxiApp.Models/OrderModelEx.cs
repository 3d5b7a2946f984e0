/*
 * Wraps an IOrderModel through OrderModelDecorator, whose properties read and write the wrapped
 * object, and derives Danish display strings from its state. OrderStateMessage checks Active
 * first, then the Accepted bit of FlagsDispatchit, then how precise the vehicle position is, to
 * build one status line. AddressText joins the address parts into two lines. showVehicleNumber is
 * fixed at construction and decides whether messages name the vehicle.
 */
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Models;

using System;

namespace TaxiApp.Models
{
    public class OrderModelEx : OrderModelDecorator
    {
        private bool showVehicleNumber;

        public OrderModelEx(IOrderModel orderModel, bool showVehicleNumber) : base(orderModel)
        {
            this.showVehicleNumber = showVehicleNumber;
        }

        /// <summary>
        /// Show human readable state, based on state flags
        /// </summary>
        public string OrderStateMessage
        {
            get
            {
                if (!Active)
                {
                    // An inactive order without the CustomerCanceled bit is shown as arrived; the
                    // int enum value is cast to long to match FlagsDispatchit, so FlagsDispatchit
                    // 256 with Active false gives the cancel message.
                    if ((FlagsDispatchit & (long)OrderFlags.CustomerCanceled) == 0)
                    {
                        if (showVehicleNumber && Vehicle > 0)
                        {
                            return $"Taxa #{Vehicle} er ankommet.";
                        }
                        else
                        {
                            return $"Din taxa er ankommet.";
                        }
                    }
                    return $"Du har annulleret turen!";
                }

                if ((FlagsDispatchit & (long)OrderFlags.Accepted) == 0)
                {
                    // A default DateTime stays below this threshold, so an unaccepted order
                    // without a booked time falls through to the waiting message.
                    if (BookedTime >= new DateTime(2000, 1, 1))
                    {
                        return "Forudbestilling.";
                    }
                    return $"Afventer ledig vogn.";
                }

                // Stays empty unless the vehicle fix is under 200 m and neither point has both
                // coordinates at zero; in that case the message shows empty parentheses.
                string vehicleAirDistanceKm = "";
                if (
                    // This is the important one for now
                    VehicleGeoPosition != null && VehicleGeoPosition.PrecisionMeters < 200 &&

                    (Address?.BuildingPosition?.Latitude != 0 || Address?.BuildingPosition?.Longitude != 0) &&
                    (VehicleGeoPosition?.Longitude != 0 || VehicleGeoPosition?.Latitude != 0)
                   )
                {
                    // Converts the air distance from meters to kilometers and formats it with one
                    // decimal place.
                    vehicleAirDistanceKm = $"{GeoPositionAdapter.GetAirDistanceMeters(Address?.BuildingPosition, VehicleGeoPosition) / 1000:F1} km";
                }

                if (showVehicleNumber && Vehicle > 0)
                {
                    return $"Vogn #{Vehicle} er på vej ({vehicleAirDistanceKm}).";
                }
                else
                {
                    return $"Vognen er på vej ({vehicleAirDistanceKm}).";
                }
            }
        }

        /// <summary>
        /// Client side view helper, specific to visibility
        /// </summary>
        public bool IsCancelable
        {
            get
            {
                // Cancel availability follows Active alone, whatever the dispatch flags are.
                return Active;
            }
        }

        public string AddressText
        {
            get
            {
                // Null parts render as empty text, so a null Address gives a space, a newline and
                // a space.
                return $"{Address?.StreetName} {Address?.HouseNumber}\n{Address?.PostalCode} {Address?.CityName}";
            }
        }
    }
}
