/*
 * Price reply with a calculated flag, an integer cent amount, route points and an error message;
 * the list and the message default to empty rather than null.
 */
using Dalmeren.Gis.Models;
using System.Collections.Generic;

namespace TaxiApp.Models
{
    public class _ResponseOrderPrice : BaseResponse
    {
        public bool IsPriceCalculated { get; set; }
        public int PriceCalculatedCents { get; set; }
        public IEnumerable<GeoPoiAddress> OrderRoutePoints { get; set; } = new List<GeoPoiAddress>();
        public string PriceCalculationErrorMessage { get; set; } = "";
    }
}
