/*
 * Checks how the phone starts up. It first loads its settings from the backend and then shows the
 * activation page, or retries from a settings page when the backend is missing. An activation
 * lasts across restarts through the files in the data folder, while a wrong or empty SMS code is
 * refused without saving the number. The remaining tests check that the menu's telephone icon
 * places a call and that the device's dark or light setting picks the colours and logo.
 */
using System.IO;
using Xunit;

namespace TaxiApp.Tests.Jobs
{
    public class StartAndActivationTests
    {
        [Fact]
        public void StartFetchesTheSettingsAndGoesOnToActivation()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend.Url);
            // phone.Screen is the current screen text, read without performing any action.
            Assert.StartsWith("== Aktivering af App ==", phone.Screen);
            Assert.Contains("[Påbegynd aktivering] (disabled)", phone.Screen);
        }

        [Fact]
        public void WithoutTheBackendTheSettingsPageTriesAgain()
        {
            // Build.FreePort gives a port with nothing listening, so the first start cannot reach
            // the backend; a backend started later on that same port is found by Prøv igen.
            var port = Build.FreePort();
            using var phone = new Phone($"http://127.0.0.1:{port}");
            Assert.StartsWith("== Indstillinger ==", phone.Screen);
            Assert.Contains("[Prøv igen]", phone.Screen);

            using var backend = new Backend(port);
            Assert.StartsWith("== Aktivering af App ==", phone.Do("tap Prøv igen"));
        }

        [Fact]
        public void ActivationWithTheSmsCodeLastsAcrossStarts()
        {
            using var backend = new Backend();
            string data;
            using (var phone = new Phone(backend.Url))
            {
                var menu = phone.Activate(backend, "12345678");
                Assert.StartsWith("== Menu ==", menu);
                Assert.Contains("Label: Ring til Vejle Taxa", menu);
                // The files are copied into a new temporary folder before the phone is disposed at
                // the end of the block; handing that folder to the second phone shows that the
                // activation lives in those files.
                data = Directory.CreateTempSubdirectory().FullName;
                foreach (var file in Directory.GetFiles(phone.DataFolder))
                    File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            }
            using (var again = new Phone(backend.Url, data))
            {
                // The restarted phone goes straight to the menu, with no activation page.
                Assert.StartsWith("== Menu ==", again.Screen);
            }
            Directory.Delete(data, true);
        }

        [Fact]
        public void AWrongCodeIsRefusedAndNothingIsStored()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend.Url);
            phone.Do("type Telefonnummer = 12345678");
            phone.Do("tap Påbegynd aktivering");
            phone.Do("tap Ok");
            // The test always types a code that differs from the one the backend sent: if the
            // backend sent 1111 the test types 2222, otherwise it types 1111.
            var wrong = backend.SmsCode("12345678") == "1111" ? "2222" : "1111";
            phone.Do($"type 000000 = {wrong}");
            Assert.Contains("Dialog \"Fejl\": Aktiveringskoden er forkert! [Ok]", phone.Do("tap Godkend aktivering"));
            Assert.StartsWith("== Aktivering af App ==", phone.Do("tap Ok"));
            // Passes when preferences.json is missing or does not hold the number, so the refused
            // activation has stored nothing under it.
            Assert.False(File.Exists(Path.Combine(phone.DataFolder, "preferences.json")) &&
                         File.ReadAllText(Path.Combine(phone.DataFolder, "preferences.json")).Contains("12345678"));

            // An empty code is refused the same way.
            phone.Do("type 000000 = ");
            Assert.Contains("Aktiveringskoden er forkert!", phone.Do("tap Godkend aktivering"));
        }

        [Fact]
        public void TheTelephoneCallsTheCompany()
        {
            using var backend = new Backend();
            using var phone = new Phone(backend.Url);
            phone.Activate(backend, "12345678");
            // The telephone icon opens a call screen with a Hang up button.
            Assert.Contains("Phone: calling +4575000000 [Hang up]", phone.Do("tap telephone.png"));
        }

        [Fact]
        public void TheThemeFollowsTheDevice()
        {
            using var backend = new Backend();
            // --dark makes the phone report a dark device theme; the dark page gets its own
            // background and logo image, and the light page a different background.
            using (var dark = new Phone(backend.Url, null, "--dark"))
            {
                Assert.Contains("Background: #242424", dark.Screen);
                Assert.Contains("Image: logo_page_dark.png", dark.Screen);
            }
            using var light = new Phone(backend.Url);
            Assert.Contains("Background: #CBCBCB", light.Screen);
        }
    }
}
