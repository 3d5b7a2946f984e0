/*
 * Covers the VIP flow of the simulated phone. After activation, a number that the backend knows as
 * a VIP customer lands on the VIP-booking list instead of the menu. From there orders are placed
 * with an account, an end address and a note, listed with their state and a background colour, and
 * cancelled. The tests also check that a missing account or an unknown house number stops the
 * order, and, without any phone, which order states a converter counts as cancellable.
 */
using System.Globalization;
using System.Linq;
using TaxiApp.Models;
using TaxiApp.ValueConverters;
using Xunit;

namespace TaxiApp.Tests.Jobs
{
    public class VipTests
    {
        // The backend knows this number as the VIP customer Vejle Tandklinik, who must give an account.
        const string Clinic = "22334455";

        /// <summary>
        /// The setup itself asserts that activation opens VIP-booking, so a backend that treats the
        /// number as an ordinary customer fails here and not later.
        /// </summary>
        static Phone VipPhone(Backend backend)
        {
            var phone = new Phone(backend.Url);
            Assert.StartsWith("== VIP-booking ==", phone.Activate(backend, Clinic));
            return phone;
        }

        /// <summary>
        /// Picks the account Klinikken, sets Skovvej 4 as the end address, adds a note and
        /// confirms. It returns the screen after Godkend bestilling, which is the VIP-booking list
        /// with a thanks dialog.
        /// </summary>
        static string OrderToSkovvej4(Phone phone)
        {
            phone.Do("tap Bestil Taxa");
            phone.Do("tap Vælg konto");
            phone.Do("tap Klinikken");
            phone.Do("tap Angiv slutadresse");
            phone.Do("tap Gade");
            phone.Do("type Vejnavn = skov");
            phone.Do("tap Skovvej");
            phone.Do("type Hus.nr = 4");
            phone.Do("tap Videre");
            phone.Do("type Evt. note = Indgang B");
            return phone.Do("tap Godkend bestilling");
        }

        [Fact]
        public void AVipOrderIsSentAndListed()
        {
            using var backend = new Backend();
            using var phone = VipPhone(backend);
            // A new VIP customer starts with an empty list that can be pulled to refresh.
            Assert.Contains("List: 0 rows, pull to refresh", phone.Screen);
            var page = phone.Do("tap Bestil Taxa");
            Assert.Contains("Label: Vejle Tandklinik", page);
            // The order page shows the customer's name and pickup address from the backend before
            // anything is chosen.
            Assert.Contains("Label: Kirkegade 5, 7100 Vejle", page);

            var list = OrderToSkovvej4(phone);
            Assert.StartsWith("== VIP-booking ==", list);
            Assert.Contains("Dialog: Tak for Deres bestilling [Ok]", list);
            // The row gathers state, end address, account and note, and its background follows the
            // state: #FFCA3A for Søger ledig vogn here, #1982C4 for Annulleret in the next test.
            Assert.Contains("| Søger ledig vogn | Til Skovvej 4, 7120 Vejle Øst - Konto Klinikken - Indgang B (background #FFCA3A)", list);
        }

        [Fact]
        public void CancellingAVipOrderChangesItsStateAndItOpensNoMore()
        {
            using var backend = new Backend();
            using var phone = VipPhone(backend);
            OrderToSkovvej4(phone);
            // Ok closes the thanks dialog before the order row can be tapped.
            phone.Do("tap Ok");
            Assert.StartsWith("== VIP-bestilling ==", phone.Do("tap 1"));
            var list = phone.Do("tap Annuller bestilling");
            Assert.StartsWith("== VIP-booking ==", list);
            Assert.Contains("| Annulleret |", list);
            Assert.Contains("(background #1982C4)", list);
            // A cancelled order no longer opens, since tapping it stays on the list, and a refresh
            // from the backend still shows Annulleret.
            Assert.StartsWith("== VIP-booking ==", phone.Do("tap 1"));
            Assert.Contains("| Annulleret |", phone.Do("refresh"));
        }

        [Fact]
        public void ARequiredAccountMissingSendsNothing()
        {
            using var backend = new Backend();
            using var phone = VipPhone(backend);
            phone.Do("tap Bestil Taxa");
            // With no account chosen, Godkend bestilling stays on the order page and shows a
            // toast; back then shows the list still empty, so nothing was sent.
            var page = phone.Do("tap Godkend bestilling");
            Assert.StartsWith("== Bestil Taxa ==", page);
            Assert.Contains("Toast: Angiv konto", page);
            Assert.Contains("List: 0 rows", phone.Do("back"));
        }

        [Fact]
        public void AnUnknownHouseNumberIsInvalidUntilAKnownOneIsTyped()
        {
            using var backend = new Backend();
            using var phone = VipPhone(backend);
            phone.Do("tap Bestil Taxa");
            phone.Do("tap Angiv slutadresse");
            phone.Do("tap Gade");
            phone.Do("type Vejnavn = skov");
            phone.Do("tap Skovvej");
            // 99 is not a house number the backend knows on Skovvej. The label stays and Videre
            // stays hidden until 4, a known number, is typed.
            var invalid = phone.Do("type Hus.nr = 99");
            Assert.Contains("Label: Ugyldig husnummer", invalid);
            Assert.DoesNotContain("[Videre]", invalid);
            var valid = phone.Do("type Hus.nr = 4");
            Assert.DoesNotContain("Ugyldig husnummer", valid);
            Assert.Contains("Editor \"Angiv slutadresse\": Skovvej 4, 7120 Vejle Øst", phone.Do("tap Videre"));
        }

        [Fact]
        public void OrdersCanBeCancelledUntilTheyAreProcessedOrCancelled()
        {
            // The converter is called for every VipOrderState value, and the values it maps to
            // true are kept in enum declaration order, so the expected array fixes that order too.
            var converter = new IsVipOrderStateCancellableValueConverter();
            var cancellable = System.Enum.GetValues<VipOrderState>()
                .Where(s => (bool)converter.Convert(s, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(new[] { VipOrderState.VehicleNearby, VipOrderState.VehicleAssigned, VipOrderState.SearchingForVehicle, VipOrderState.ScheduledToFuture }, cancellable);
        }
    }
}
