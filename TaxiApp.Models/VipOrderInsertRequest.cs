using Dalmeren.Gis.Models;
using System.Collections.Generic;

namespace TaxiApp.Models
{
    /// <summary>
    /// Corporate ride order, billed to the chosen Account.
    /// </summary>
    public class VipOrderInsertRequest : BaseRequest
    {
        public string CustomerName { get; set; }
        public string CustomerAddress { get; set; }
        /// <summary>
        /// Destinations, could be prepared favorites. Address, poi, nearest one...s
        /// Where to go, through what
        /// </summary>
        public List<GeoPoiAddress> OrderRoutePoints { get; set; } = new List<GeoPoiAddress>();
        /// <summary>
        /// Options, categories, quality of service, etc
        /// </summary>
        public List<SettingsOrderingQuality> Qualities { get; set; } = new List<SettingsOrderingQuality>();
        public string Note { get; set; }
        public AccountModel Account { get; set; }
    }
}
