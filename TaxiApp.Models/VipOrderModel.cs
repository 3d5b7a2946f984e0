/*
 * VIP order snapshot combining dispatch state, customer address and position, booking time and
 * sending window, vehicle number and position, route ETA, drive time and polyline text, a state
 * value, a timestamp and three preformatted ShowLine strings. Unlike OrderModel it does not
 * implement IOrderModel, so OrderModelEx cannot wrap it.
 */
using Dalmeren.Gis.Models;
using System;

namespace TaxiApp.Models
{
    /// <summary>
    /// Implicit values run from 0 to 5 in declaration order, so an unset VipOrderState reads as
    /// VehicleNearby.
    /// </summary>
    public enum VipOrderState
    {
        VehicleNearby,
        VehicleAssigned,
        SearchingForVehicle,
        ScheduledToFuture,
        OrderProcessed,
        OrderCanceled,
    }

    public class VipOrderModel
    {
        public long Id { get; set; }
        public string Did { get; set; }

        public bool Active { get; set; }
        public long FlagsDispatchit { get; set; }

        public string CustomerAddress { get; set; }
        public GeoPosition CustomerGeoPosition { get; set; }
        public string Note { get; set; }

        public DateTime BookedTime { get; set; }
        public TimeSpan SendingWindow { get; set; }

        public int VehicleNumber { get; set; }
        public GeoPosition VehicleGeoPosition { get; set; }

        public DateTime RouteEta { get; set; }
        public TimeSpan RouteDriveTime { get; set; }
        public string RoutePolyLine { get; set; }

        public VipOrderState VipOrderState { get; set; }
        public DateTime TimeStamp { get; set; }

        public string ShowLineTime { get; set; }
        public string ShowLineVehicle { get; set; }
        public string ShowLineInfo { get; set; }
    }
}
