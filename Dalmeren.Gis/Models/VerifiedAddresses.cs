using System.Collections.Generic;

namespace Dalmeren.Gis.Models
{
    public enum AddressVerificationState
    {
        ValidAddress,
        InvalidAddress,
    }

    /// <summary>
    /// Answer of an address verification or a reverse geocode: the address found and the others
    /// that come into question.
    /// </summary>
    public class VerifiedAddresses
    {
        public AddressVerificationState VerificationState { get; set; }
        public GeoPoiAddress VerifiedAddress { get; set; }
        public List<GeoPoiAddress> AlternativeAddresses { get; set; }
    }
}
