/*
 * ClearAll resets the shared request fields in place, setting Timestamp to the current local time
 * and the three strings to null; a null request is ignored.
 */
using Dalmeren.Gis.Models;

using System;

namespace TaxiApp.Extensions
{
    public static class BaseRequestExtension
    {
        public static void ClearAll(this TaxiApp.Models.BaseRequest baseRequest)
        {
            if (baseRequest == null) { return; }
            baseRequest.Timestamp = DateTime.Now;
            baseRequest.DeviceID = null;
            baseRequest.AppVersion = null;
            baseRequest.PhoneNumber = null;
        }
    }
}
