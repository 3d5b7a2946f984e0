/*
 * VIP settings: an Enable switch, the customer's name, address text and position, a list of
 * accounts and one of offered qualities, and switches for destination, note and required order
 * account. Both lists have no default and stay null unless assigned.
 */
using Dalmeren.Gis.Models;
using System.Collections.Generic;

namespace TaxiApp.Models
{
    public class SettingsVipModel
    {
        public bool Enable { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAddress { get; set; }
        public GeoPosition CustomerGeoPosition { get; set; }
        public List<AccountModel> Accounts { get; set; }
        /// <summary>
        /// Options, categories, quality of service, etc
        /// </summary>
        public List<SettingsOrderingQuality> Qualities { get; set; }
        public bool EnableDestinationAddress { get; set; }
        public bool EnableNote { get; set; }
        public bool RequireOrderAccount { get; set; }
    }
}
