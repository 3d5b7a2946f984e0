/*
 * IOrderModel lists the order fields that OrderModel stores and OrderModelDecorator forwards.
 * OrderFlags is a [Flags] int enum of single bits; OrderModelEx casts its values to long to test
 * FlagsDispatchit, e.g. Accepted is 2 and CustomerCanceled is 256.
 */
using Dalmeren.Gis.Models;
using System;

namespace TaxiApp.Models
{
    public interface IOrderModel
    {
        long Id { get; set; }
        string Did { get; set; }
        bool Active { get; set; }
        long FlagsDispatchit { get; set; }
        GeoPoiAddress Address { get; set; }
        string Note { get; set; }
        DateTime BookedTime { get; set; }
        int Vehicle { get; set; }
        GeoPosition VehicleGeoPosition { get; set; }
    }

    [Flags]
    public enum OrderFlags : int
    {
        None = 0,
        Created = 1 << 0,
        Accepted = 1 << 1,
        Approaching = 1 << 2,
        Arrived = 1 << 3,
        AllAccepted = 1 << 4,
        NA32 = 1 << 5,
        NA64 = 1 << 6,
        NA128 = 1 << 7,
        CustomerCanceled = 1 << 8,
    };
}
