using System;
using TaxiApp.Models;
using Xamarin.Essentials;

namespace TaxiApp.Builder
{
    public static class BaseRequestBuilder
    {
        /// <summary>
        /// Fills the common request header from this device's activation.
        /// </summary>
        public static void Build(BaseRequest request)
        {
            request.Timestamp = DateTime.Now;
            request.DeviceID = Preferences.Get("ValidationCode", "");
            request.AppVersion = AppInfo.VersionString;
            request.PhoneNumber = Preferences.Get("ValidationPhoneNumber", "");
        }
    }
}
