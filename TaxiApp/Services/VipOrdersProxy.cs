/*
 * Caches the user's VIP orders from the backend behind one shared instance. GetProxy refetches
 * when forced or when the cache is stale: after 5 seconds while any cached order is in an active
 * state, otherwise after 60. Fetch and delete both build a RestSharp client from the backend URL
 * and key in TaxiAppSettingsService. They send the phone number and code saved by
 * ValidationService as basic-auth credentials, so without fetched settings the request throws and
 * is caught. A running flag per operation turns overlapping calls away at once.
 */
using Dalmeren.SerilogExtensions;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TaxiApp.Models;
using Xamarin.Essentials;

namespace TaxiApp.Services
{
    public class VipOrdersProxy
    {
        private static VipOrdersProxy _Instance = new VipOrdersProxy();
        public static VipOrdersProxy Instance => _Instance;

        private Stopwatch proxyFetchedTimer = Stopwatch.StartNew();
        /// <summary>
        /// Refresh intervals used when no cached order is active and when at least one is.
        /// </summary>
        private TimeSpan proxyInactiveFetchInterval = TimeSpan.FromSeconds(60);
        private TimeSpan proxyActiveFetchInterval = TimeSpan.FromSeconds(5);

        private List<VipOrderModel> proxy;
        /// <summary>
        /// States that count as active when choosing the shorter refresh interval.
        /// </summary>
        public static List<VipOrderState> activeStates = new List<VipOrderState> { VipOrderState.VehicleAssigned, VipOrderState.SearchingForVehicle, VipOrderState.ScheduledToFuture };

        public async Task<List<VipOrderModel>> GetProxy(bool forceReload)
        {
            // With no cache yet this is false and the 60-second interval applies. The timer starts
            // at construction, so an unforced call in the first minute returns null.
            var hasActiveOrders = proxy?.Any(o => activeStates.Any(a => a == o.VipOrderState)) ?? false;

            if (forceReload
                || proxyFetchedTimer.Elapsed.TotalSeconds >= (hasActiveOrders
                    ? proxyActiveFetchInterval.TotalSeconds
                    : proxyInactiveFetchInterval.TotalSeconds))
            {
                // FetchAsync updates the proxy field itself. A skipped or failed fetch leaves the
                // old list, which is what gets returned.
                await FetchAsync().ConfigureAwait(false);
            }

            return proxy;
        }

        /// <summary>
        /// Set while a fetch runs; a call arriving meanwhile returns null at once rather than
        /// waiting for that fetch.
        /// </summary>
        private bool FetchAsyncIsRunning = false;

        private async Task<List<VipOrderModel>> FetchAsync()
        {
            if (FetchAsyncIsRunning)
            {
                return null;
            }

            try
            {
                FetchAsyncIsRunning = true;

                using var restClient = new RestClient(new RestClientOptions(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl)
                {
                    Authenticator = new HttpBasicAuthenticator(
                        Preferences.Get("ValidationPhoneNumber", ""), Preferences.Get("ValidationCode", ""))
                });

                // The backend key is sent Base64-encoded in the ApiKey header. A null key makes
                // this line throw into the catch.
                var apiKey = Convert.ToBase64String(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey);

                var request = new RestRequest("api/Orders/Vip", Method.Get)
                    .AddHeader("ApiKey", apiKey);

                request.RequestFormat = DataFormat.Json;

                var vipOrders =
                    await restClient.GetAsync<IEnumerable<VipOrderModel>>(request).ConfigureAwait(false);

                if (vipOrders == null)
                {
                    throw new Exception("Null");
                }

                proxy = vipOrders.ToList();

                // The timer restarts only on success. A failure leaves it past the interval, so
                // the next GetProxy call tries again.
                proxyFetchedTimer = Stopwatch.StartNew();

                return proxy;
            }
            catch (Exception exception)
            {
                Serilog.Log.Logger.Here().Warning(exception, "VipOrdersProxy.FetchAsync");
            }
            finally
            {
                FetchAsyncIsRunning = false;
            }

            return null;
        }

        /// <summary>
        /// Same guard for deletes: a second call while one runs returns false.
        /// </summary>
        bool DeleteAsyncRunning = false;

        public async Task<bool> DeleteAsync(VipOrderModel vipOrder)
        {
            if (DeleteAsyncRunning)
            {
                return false;
            }

            DeleteAsyncRunning = true;

            try
            {
                using var restClient = new RestClient(new RestClientOptions(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl)
                {
                    Authenticator = new HttpBasicAuthenticator(
                        Preferences.Get("ValidationPhoneNumber", ""), Preferences.Get("ValidationCode", ""))
                });

                var apiKey = Convert.ToBase64String(TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultKey);

                // The order id is appended to the VIP orders path.
                var request = new RestRequest($"api/Orders/Vip/{ vipOrder.Id }",
                        Method.Get)
                    .AddHeader("ApiKey", apiKey);

                request.RequestFormat = DataFormat.Json;

                // A null result is treated as failure. The catch swallows that and every other
                // exception, so any failure returns false. The cached list is not changed, so a
                // deleted order remains in it until the next fetch.
                var result = await restClient.DeleteAsync<VipOrderModel>(request).ConfigureAwait(false);

                if (result == null)
                {
                    throw new Exception("Null");
                }

                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                DeleteAsyncRunning = false;
            }

            return false;
        }
    }
}
