/*
 * Checks the customer-facing status text and derived properties of OrderModelEx. A helper builds
 * each order from an OrderModel with a fixed address and vehicle position, plus the given
 * activity, flags, vehicle, booking time and vehicle-number setting.
 */
using System;
using Dalmeren.Gis.Models;
using TaxiApp.Models;
using Xunit;

namespace TaxiApp.Tests.Models
{
    public class OrderModelExTests
    {
        /// <summary>
        /// The vehicle sits 0.0072 degrees of latitude north of the building at the same longitude,
        /// about 0.8 km, which is the distance the accepted-order messages expect.
        /// </summary>
        static OrderModelEx Order(bool active, OrderFlags flags, int vehicle = 0, DateTime booked = default, bool showVehicleNumber = true) =>
            new OrderModelEx(new OrderModel
            {
                Active = active,
                FlagsDispatchit = (long)flags,
                Vehicle = vehicle,
                BookedTime = booked,
                Address = new GeoPoiAddress { StreetName = "Kirkegade", HouseNumber = "12", PostalCode = "7100", CityName = "Vejle", BuildingPosition = new GeoPosition { Latitude = 55.7100, Longitude = 9.5400 } },
                VehicleGeoPosition = new GeoPosition { Latitude = 55.7172, Longitude = 9.5400, PrecisionMeters = 10 },
            }, showVehicleNumber);

        [Fact]
        public void AcceptedOrdersShowTheVehicleAndItsDistance()
        {
            var accepted = OrderFlags.Created | OrderFlags.Accepted;
            // The expected distance is formatted with the current culture, so the decimal
            // separator follows it. A vehicle number of 0, or showVehicleNumber false, gives the
            // generic wording.
            Assert.Equal($"Vogn #12 er på vej ({0.8:F1} km).", Order(true, accepted, 12).OrderStateMessage);
            Assert.Equal($"Vognen er på vej ({0.8:F1} km).", Order(true, accepted, 12, showVehicleNumber: false).OrderStateMessage);
            Assert.Equal($"Vognen er på vej ({0.8:F1} km).", Order(true, accepted, 0).OrderStateMessage);
        }

        [Fact]
        public void WaitingPreBookedArrivedAndCancelledOrders()
        {
            Assert.Equal("Afventer ledig vogn.", Order(true, OrderFlags.Created).OrderStateMessage);
            // A BookedTime other than default turns a waiting order into a pre-booking.
            Assert.Equal("Forudbestilling.", Order(true, OrderFlags.Created, booked: new DateTime(2026, 12, 24, 10, 0, 0)).OrderStateMessage);
            Assert.Equal("Taxa #12 er ankommet.", Order(false, OrderFlags.Accepted | OrderFlags.Arrived, 12).OrderStateMessage);
            // An inactive accepted order reads as arrived even without the Arrived flag.
            Assert.Equal("Din taxa er ankommet.", Order(false, OrderFlags.Accepted, 12, showVehicleNumber: false).OrderStateMessage);
            var cancelled = Order(false, OrderFlags.Created | OrderFlags.CustomerCanceled, 12);
            Assert.Equal("Du har annulleret turen!", cancelled.OrderStateMessage);
            Assert.False(cancelled.IsCancelable);
            Assert.Equal("Kirkegade 12\n7100 Vejle", cancelled.AddressText);
        }
    }
}
