/*
 * Walks the ordering flow of the simulated phone screen by screen (pickup, options and note,
 * destination, confirmation and a second confirmation) and checks both what each screen shows and
 * what the backend stored. Pickup addresses come from GPS, favourites, points of interest or
 * typing. The tests also check that Videre waits for a complete address, that a pre-booking
 * carries its date and time, that backing out stores nothing, and that a local SQLite database
 * counts orders per address. Every test starts from ActivatedPhone, so the phone is activated and
 * its GPS sits at one fixed point.
 */
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace TaxiApp.Tests.Jobs
{
    public class OrderingTests
    {
        // The phone's GPS position is at the crossing of Kirkegade and Søndergade in the backend's town.
        static readonly string[] AtKirkegade = { "--gps", "55.7100,9.5400" };

        /// <summary>
        /// Every phone built here gets the same simulated GPS position through its extra arguments;
        /// the caller disposes it.
        /// </summary>
        static Phone ActivatedPhone(Backend backend)
        {
            var phone = new Phone(backend.Url, null, AtKirkegade);
            phone.Activate(backend, "12345678");
            return phone;
        }

        [Fact]
        public void AnOrderWithGpsPickupAndDestinationIsSentAndStored()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            Assert.StartsWith("== Start-adresse ==", phone.Do("tap Bestil Taxi"));
            // location.png picks GPS as the pickup source, and the street is filled from the GPS
            // point.
            var pickup = phone.Do("tap location.png");
            Assert.Contains("Entry \"Gade\": Kirkegade", pickup);
            phone.Do("tap Evt. tilvalg");
            phone.Do("tap Stor vogn");
            phone.Do("tap Videre");
            phone.Do("type Evt. note til chauffør = Ring på");
            Assert.StartsWith("== Slut-adresse ==", phone.Do("tap Videre"));
            // The destination street is found by a search: typing sko in Vejnavn lists the
            // matching streets, and tapping one fills the field.
            phone.Do("tap Gade");
            phone.Do("type Vejnavn = sko");
            phone.Do("tap Skolevej");
            phone.Do("type Hus.nr = 3");

            var confirm = phone.Do("tap Videre");
            Assert.StartsWith("== Godkend ==", confirm);
            Assert.Contains("Label: Med det samme", confirm);
            Assert.Contains("Label: Kirkegade 12, 7100 Vejle", confirm);
            Assert.Contains("Label: Skolevej 3, 7120 Vejle Øst", confirm);
            Assert.Contains("Label: Stor vogn", confirm);
            Assert.Contains("Label: Ring på", confirm);

            // Bestil nu only opens the second confirmation, which names the vehicle; the order is
            // sent by Bestil in that dialog.
            Assert.Contains("Dialog: Vogn #12 kan hente Dem", phone.Do("tap Bestil nu"));
            var thanks = phone.Do("tap Bestil");
            Assert.StartsWith("== Menu ==", thanks);
            Assert.Contains("Dialog \"Tak for Deres bestilling\"", thanks);
            // The argument of StoredOrders matches the number of orders the test expects at that
            // point (0, 1 or 2 in these tests). The stored line reads pickup -> destination, then
            // options, note and time, where now stands for an immediate order.
            Assert.Equal("Order 1 for 12345678: Kirkegade 12, 7100 Vejle -> Skolevej 3, 7120 Vejle Øst; options: Stor vogn; note: Ring på; time: now",
                Assert.Single(backend.StoredOrders(1)));
        }

        [Fact]
        public void EachPickupSourceFillsTheAddress()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            // The order placed first gives the favourites source the Kirkegade address to offer
            // later in this test.
            phone.OrderFromGps();
            phone.Do("tap Ok");
            phone.Do("tap Bestil Taxi");

            // GPS with alternatives: the street picker lists the streets around the position.
            phone.Do("tap location.png");
            Assert.Contains("1. Kirkegade", phone.Do("tap Gade"));
            Assert.Contains("Entry \"Gade\": Skovvej", phone.Do("tap Skovvej"));

            // Each source icon refills the pickup fields; the favourite brings back both street
            // and house number from the earlier order.
            phone.Do("tap favorites.png");
            var favourite = phone.Do("tap Kirkegade");
            Assert.Contains("Entry \"Gade\": Kirkegade", favourite);
            Assert.Contains("Entry \"Hus.nr\": 12", favourite);

            phone.Do("tap info.png");
            var poi = phone.Do("tap Vejle Station");
            Assert.Contains("Entry \"POI\": Vejle Station", poi);
            Assert.Contains("Entry \"Gade\": Havnevej", poi);

            phone.Do("tap keyboard.png");
            phone.Do("type Vejnavn = sønder");
            phone.Do("tap Søndergade");
            var typed = phone.Do("type Hus.nr = 7");
            Assert.Contains("Entry \"Gade\": Søndergade", typed);
            Assert.Contains("Entry \"Hus.nr\": 7", typed);
            // The postal code is never typed; it appears once the street and the house number are
            // entered.
            Assert.Contains("Entry \"Postnr.\": 7100", typed);
            Assert.DoesNotContain("Entry \"POI\"", typed);

            // The typed address gets its position from the verification, so the nearest vehicle is found.
            phone.Do("tap Videre");
            phone.Do("tap Videre");
            phone.Do("tap Bestil nu");
            phone.Do("tap Bestil");
            // This is order 2 because the order at the start of the test is order 1, and Last
            // takes the second stored line.
            Assert.Contains("Order 2 for 12345678: Søndergade 7, 7100 Vejle;", backend.StoredOrders(2).Last());
        }

        [Fact]
        public void AnIncompleteAddressKeepsVidereHidden()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            // Videre stays hidden on the empty pickup screen and after a street alone; only a
            // house number completes the address.
            Assert.DoesNotContain("[Videre]", phone.Do("tap Bestil Taxi"));
            phone.Do("tap keyboard.png");
            phone.Do("type Vejnavn = kirke");
            Assert.DoesNotContain("[Videre]", phone.Do("tap Kirkegade"));
            Assert.Contains("[Videre]", phone.Do("type Hus.nr = 2"));
        }

        [Fact]
        public void APreBookedOrderWithoutDestinationHasOneRoutePointAndItsTime()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            phone.Do("tap Bestil Taxi");
            phone.Do("tap location.png");
            phone.Do("tap Forudbestilles");
            // Tomorrow's date keeps the pre-booked time in the future whenever the test runs; the
            // same yyyy-MM-dd text is matched in the stored line.
            var day = System.DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            phone.Do($"type DatePicker = {day}");
            phone.Do("type TimePicker = 10:30");
            // The first Videre leaves the pickup screen and the second passes the destination
            // screen with nothing entered, so the route has only the pickup point.
            phone.Do("tap Videre");
            var confirm = phone.Do("tap Videre");
            Assert.DoesNotContain("Label: Destination", confirm);
            phone.Do("tap Bestil nu");
            phone.Do("tap Bestil");
            // Options and note are empty, and the date with 10:30 takes the place of now.
            Assert.EndsWith($"Kirkegade 12, 7100 Vejle; options: ; note: ; time: {day} 10:30", Assert.Single(backend.StoredOrders(1)));
        }

        [Fact]
        public void CancellingTheDoubleConfirmationStoresNothing()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            phone.Do("tap Bestil Taxi");
            phone.Do("tap location.png");
            phone.Do("tap Videre");
            phone.Do("tap Videre");
            phone.Do("tap Bestil nu");
            // Fortryd in the second confirmation goes back to the menu; the backend then holds no
            // order, and the phone's list has 0 rows.
            Assert.StartsWith("== Menu ==", phone.Do("tap Fortryd"));
            Assert.Empty(backend.StoredOrders(0));
            Assert.Contains("List: 0 rows", phone.Do("tap Bestillinger"));
        }

        [Fact]
        public void TheFavouritesCountGoesUpByOnePerOrder()
        {
            using var backend = new Backend();
            using var phone = ActivatedPhone(backend);
            // The second order's dialog is left open; the count is read from the phone's SQLite
            // file, not from the screen.
            phone.OrderFromGps();
            phone.Do("tap Ok");
            phone.OrderFromGps();
            // OrderCount.db3 in the phone's data folder keeps one row per street and house number;
            // the ? parameters are bound in order.
            using var database = new SQLiteConnection(Path.Combine(phone.DataFolder, "OrderCount.db3"));
            Assert.Equal(2, database.ExecuteScalar<int>("select OrderCount from OrderCountItem where Street = ? and HouseNumber = ?", "Kirkegade", "12"));
        }
    }
}
