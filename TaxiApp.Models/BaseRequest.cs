/*
 * Common fields inherited by request and response payloads; Timestamp is set to local DateTime.Now
 * whenever an instance is constructed.
 */
using System;

namespace TaxiApp.Models
{
    public class BaseRequest
    {
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string DeviceID { get; set; }
        public string AppVersion { get; set; }
        public string PhoneNumber { get; set; }
    }
}
