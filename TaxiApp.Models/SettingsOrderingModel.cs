using System.Collections.Generic;

namespace TaxiApp.Models
{
    /// <summary>
    /// Server-controlled switches that decide which ordering features the app shows.
    /// </summary>
    public class SettingsOrderingModel
    {
        /// <summary>
        /// When doing searches with français characters, do we try to resolve that
        /// </summary>
        public bool VerifyAddress { get; set; }
        /// <summary>
        /// Allow user to select 
        /// </summary>
        public bool PreBookingEnable { get; set; }
        /// <summary>
        /// Earliest allowed pre-booking, in seconds from now.
        /// </summary>
        public int PreBookingMinSecs { get; set; }
        /// <summary>
        /// Latest allowed pre-booking, in seconds from now; it should be at least the minimum.
        /// </summary>
        public int PreBookingMaxSecs { get; set; }
        /// <summary>
        /// Allow user to search for addresses
        /// </summary>
        public bool SearchAddressEnable { get; set; }
        /// <summary>
        /// Allow the user to select previous addresses used (and named)
        /// </summary>
        public bool FavoritesLookupEnable { get; set; }
        /// <summary>
        /// Allow user to select some POI / SPOTS
        /// </summary>
        public bool PoiLookupEnable { get; set; }
        /// <summary>
        /// Allow the user to put an extra note to the order
        /// </summary>
        public bool NoteEnable { get; set; }
        /// <summary>
        /// Force user to accept ~price & plate number before final acceptance
        /// </summary>
        public bool SupportDoubleConfirmation { get; set; }
        /// <summary>
        /// Options, categories, quality of service, etc
        /// </summary>
        public List<SettingsOrderingQuality> Qualities { get; set; }
        /// <summary>
        /// Supports destination
        /// </summary>
        public bool TillAddressEnable { get; set; }
        /// <summary>
        /// Is that required ?
        /// </summary>
        public bool TillAddressRequired { get; set; }
        /// <summary>
        /// Hint text before destination entry box
        /// </summary>
        public string TillAddressPreHint { get; set; }
        /// <summary>
        /// Hint text after destination entry box
        /// </summary>
        public string TillAddressPostHint { get; set; }
        /// <summary>
        /// Show the vehicle number to customer on on website, in the link, on email
        /// </summary>
        public bool ShowVehicleNumber { get; set; }
    }
}
