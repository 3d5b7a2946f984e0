/*
 * Holds the remote app settings in a static property. FetchAsync fills it by posting a
 * device-described request with an AES-encrypted JSON client to the settings endpoint under
 * DefaultSettingsModel.BaseUrl. A stopwatch restarted on each successful fetch makes
 * IsFetchRequired true when no settings are held or five minutes have passed. Callers are expected
 * to check that flag before calling FetchAsync. Each successful fetch also rebuilds the logger
 * from the backend settings it received.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Dalmeren.SerilogExtensions;
using TaxiApp.Builder;
using TaxiApp.Factory;
using TaxiApp.Models;
using Dalmeren.Web.WebService;

namespace TaxiApp.Services
{
    internal class TaxiAppSettingsService
    {
        private static Stopwatch TaxiAppSettingsFetched = Stopwatch.StartNew();

        public static TaxiAppSettingsModel TaxiAppSettings { get; set; }

        public static bool IsFetchRequired
        {
            get
            {
                // Null settings always need a fetch, whatever the stopwatch shows. Otherwise the
                // fetch is due at 5.0 elapsed minutes or more.
                return TaxiAppSettings != null ? TaxiAppSettingsFetched.Elapsed.TotalMinutes >= 5.0 : true;
            }
        }

        public static void InvalidateTaxiAppSettings()
        {
            // Clearing the settings makes IsFetchRequired true at once without touching the
            // stopwatch.
            TaxiAppSettings = null;
        }

        public static async Task<TaxiAppSettingsModel> FetchAsync()
        {
            try
            {
                var client = new ClientJsonAesEncrypted
                {
                    EncryptionKey = DefaultGlobalSettingsModel.EncryptionKey
                };

                var request = new TaxiAppSettingRequest { Device = DeviceModelFactory.Create() };
                BaseRequestBuilder.Build(request);

                var response = await client.PostAsync<TaxiAppSettingResponse>(
                    $"{DefaultSettingsModel.BaseUrl}/api/Config/TaxiAppSettings", request);

                // A rejected or missing response is thrown into the catch. The catch returns null
                // and leaves any earlier settings in place.
                if (response == null || !response.Success)
                {
                    throw new Exception("Invalid response");
                }

                TaxiAppSettings = response.TaxiAppSettings;
                TaxiAppSettingsFetched.Restart();

                // The logger is recreated on every success so it uses the Seq URL and key from the
                // newest settings. Both values are null when the settings have no backend section.
                LoggerCreater.Create(
                    TaxiAppSettings?.Backend?.SeqUrl,
                    TaxiAppSettings?.Backend?.SeqKey);

                Serilog.Log.Logger.Here().Information("TaxiAppSettingsService");

                return TaxiAppSettings;
            }
            catch (Exception exception)
            {
                Serilog.Log.Logger.Here().Warning(exception, "TaxiAppSettingsService");
                return null;
            }
        }
    }
}
