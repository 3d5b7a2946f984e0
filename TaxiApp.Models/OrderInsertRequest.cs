using Dalmeren.Gis.Models;
using System;
using System.Collections.Generic;

namespace TaxiApp.Models
{
    /// <summary>
    /// A passenger's ride order; the route and quality lists start empty rather than null.
    /// </summary>
    public class OrderInsertRequest : BaseRequest
    {
        /// <summary>
        /// Do we want to pre-book ?
        /// </summary>
        public bool PreBookingSelected { get; set; }
        /// <summary>
        /// When do we want the order
        /// </summary>
        public DateTime PreBookingTime { get; set; }
        /// <summary>
        /// Destinations, could be prepared favorites. address, poi, nearest one...
        /// Where to go, through what
        /// </summary>
        public IEnumerable<GeoPoiAddress> OrderRoutePoints { get; set; } = new List<GeoPoiAddress>();
        /// <summary>
        /// option chosen by user
        /// </summary>
        public List<SettingsOrderingQuality> Qualities { get; set; } = new List<SettingsOrderingQuality>();
        public string Note { get; set; }
        public PaymentModel Payment { get; set; }
        /// <summary>
        /// The client sets this to say it can show the second confirmation step.
        /// </summary>
        public bool SupportDoubleConfirmation { get; set; }
        /// <summary>
        /// Sent as true on the resubmission after the user accepts the second confirmation.
        /// </summary>
        public bool DoubleConfirmed { get; set; }
    }
}
