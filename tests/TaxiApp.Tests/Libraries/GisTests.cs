/*
 * Checks the GIS helpers on fixed inputs: the air distance between two positions, whether a
 * position is valid, and the text forms of a POI address and whether that text is complete.
 */
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Extensions;
using Dalmeren.Gis.Models;
using Xunit;

namespace TaxiApp.Tests.Libraries
{
    public class GisTests
    {
        [Fact]
        public void AirDistanceBetweenTwoTowns()
        {
            // Copenhagen Town Hall Square to Aarhus Town Hall, about 157 km.
            var copenhagen = new GeoPosition { Latitude = 55.6761, Longitude = 12.5683 };
            var aarhus = new GeoPosition { Latitude = 56.1567, Longitude = 10.2108 };
            var meters = GeoPositionAdapter.GetAirDistanceMeters(copenhagen, aarhus);
            // The check allows 2 km either side of 157 km, and the distance must be the same both
            // ways to 6 decimal places; from a point to itself it is exactly 0.
            Assert.InRange(meters, 155000, 159000);
            Assert.Equal(meters, GeoPositionAdapter.GetAirDistanceMeters(aarhus, copenhagen), 6);
            Assert.Equal(0, GeoPositionAdapter.GetAirDistanceMeters(copenhagen, copenhagen));
        }

        [Fact]
        public void ValidPosition()
        {
            Assert.True(GeoPositionAdapter.ValidPosition(new GeoPosition { Latitude = 55.6761, Longitude = 12.5683 }));
            Assert.False(GeoPositionAdapter.ValidPosition(null));
            // A GeoPosition with nothing set is invalid, as are null, a latitude above 90 and a
            // longitude above 180.
            Assert.False(GeoPositionAdapter.ValidPosition(new GeoPosition()));
            Assert.False(GeoPositionAdapter.ValidPosition(new GeoPosition { Latitude = 91, Longitude = 12 }));
            Assert.False(GeoPositionAdapter.ValidPosition(new GeoPosition { Latitude = 55, Longitude = 181 }));
        }

        [Fact]
        public void AddressTexts()
        {
            var address = new GeoPoiAddress { PoiName = "Banegården", StreetName = "Stationsvej", HouseNumber = "1", PostalCode = "4000", CityName = "Roskilde" };
            // The full text puts the POI name first, while Text with useActiveAddress true leaves
            // it out. Null gives null, and a street alone gives just the street.
            Assert.Equal("Banegården, Stationsvej 1, 4000 Roskilde", AddressToStringAdapter.ToString(address));
            Assert.Equal("Stationsvej 1, 4000 Roskilde", address.Text(useActiveAddress: true));
            Assert.Null(AddressToStringAdapter.ToString(null));
            Assert.Equal("Stationsvej", AddressToStringAdapter.ToString(new GeoPoiAddress { StreetName = "Stationsvej" }));

            Assert.True(address.IsAddressTextValid());
            Assert.False(((GeoPoiAddress)null).IsAddressTextValid());
            // A street with only a postal code does not count as a valid address text, while the
            // full address does.
            Assert.False(new GeoPoiAddress { StreetName = "Stationsvej", PostalCode = "4000" }.IsAddressTextValid());
        }
    }
}
