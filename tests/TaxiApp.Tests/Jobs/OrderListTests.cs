/*
 * Drives a simulated phone against a local test backend to check the Bestillinger list. An order
 * placed from the GPS position is listed as active and can be opened and cancelled, and a
 * cancelled order no longer opens. The list reloads itself while it is shown, and a backend that
 * stops answering gives an error dialog. Each test builds its own Backend and Phone and disposes
 * them through using, so no state crosses tests.
 */
using System.Text;
using Dalmeren.Web.WebService;
using TaxiApp.Models;
using Xunit;

namespace TaxiApp.Tests.Jobs
{
    public class OrderListTests
    {
        /// <summary>
        /// Activates the phone, places one order from the point given by the --gps argument and
        /// dismisses the confirmation with Ok; the caller owns the returned phone and must dispose
        /// it.
        /// </summary>
        static Phone PhoneWithOneOrder(Backend backend)
        {
            var phone = new Phone(backend.Url, null, "--gps", "55.7100,9.5400");
            phone.Activate(backend, "12345678");
            phone.OrderFromGps();
            phone.Do("tap Ok");
            return phone;
        }

        [Fact]
        public void AnOrderIsListedAndCancelled()
        {
            using var backend = new Backend();
            using var phone = PhoneWithOneOrder(backend);
            // The whole row text, distance included, is matched, so any change in its format fails
            // the test.
            Assert.Contains("1. Vogn #12 er på vej (0.8 km). | Kirkegade 12 / 7100 Vejle", phone.Do("tap Bestillinger"));
            var order = phone.Do("tap 1");
            Assert.StartsWith("== Bestilling ==", order);
            var list = phone.Do("tap Annuller turen");
            Assert.StartsWith("== Bestillinger ==", list);
            Assert.Contains("1. Du har annulleret turen! | Kirkegade 12 / 7100 Vejle", list);

            // An inactive order doesn't open.
            Assert.StartsWith("== Bestillinger ==", phone.Do("tap 1"));
        }

        [Fact]
        public void TheListPutsActiveOrdersFirstAndReloadsWhileShown()
        {
            using var backend = new Backend();
            using var phone = PhoneWithOneOrder(backend);
            phone.Do("tap Bestillinger");
            phone.Do("tap 1");
            phone.Do("tap Annuller turen");
            // back leaves the order page so that OrderFromGps can start a second order; the new,
            // active order is then listed as number 1, ahead of the cancelled one.
            phone.Do("back");
            phone.OrderFromGps();
            phone.Do("tap Ok");
            var list = phone.Do("tap Bestillinger");
            Assert.Contains("1. Vogn #12 er på vej (0.8 km).", list);
            Assert.Contains("2. Du har annulleret turen!", list);

            // Cancelled by the office: the list shows it at its next reload, within 5 s.
            var request = new OrderCancelRequest { CancelId = 2, PhoneNumber = "12345678" };
            // Posts the cancel straight to the backend through the encrypted JSON client rather
            // than through the phone; CancelId 2 names the second order, the one still active.
            new ClientJsonAesEncrypted { EncryptionKey = Encoding.ASCII.GetBytes("TaxaDefaultKey16") }
                .PostAsync<OrderCancelResponse>(backend.Url + "/api/Orders/Cancel", request).GetAwaiter().GetResult();
            // 6 s is more than the reload interval named above, so at least one reload has run
            // before the screen is read.
            Assert.DoesNotContain("er på vej", phone.Do("wait 6"));
        }

        [Fact]
        public void ABackendThatDoesNotAnswerGivesTheErrorAlert()
        {
            // No using here: the backend is disposed by hand after activation, so the phone's next
            // request finds nothing listening.
            var backend = new Backend();
            using var phone = new Phone(backend.Url);
            phone.Activate(backend, "12345678");
            backend.Dispose();
            var list = phone.Do("tap Bestillinger");
            Assert.StartsWith("== Bestillinger ==", list);
            Assert.Contains("Dialog \"Fejl\": Fejl! [Ok]", list);
        }
    }
}
