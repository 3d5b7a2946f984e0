/*
 * Concrete IOrderModel made of plain auto-properties, which OrderModelEx can wrap through
 * OrderModelDecorator. OrderModelEx reads the bits of FlagsDispatchit and the value of BookedTime
 * to choose its status text.
 */
using Dalmeren.Gis.Models;

using System;

namespace TaxiApp.Models
{
    public class OrderModel : IOrderModel
    {
        public long Id { get; set; }
        public string Did { get; set; }
        public bool Active { get; set; }
        public long FlagsDispatchit { get; set; }
        public GeoPoiAddress Address { get; set; }
        public string Note { get; set; }
        public DateTime BookedTime { get; set; }
        public int Vehicle { get; set; }
        public GeoPosition VehicleGeoPosition { get; set; }
    }
}
