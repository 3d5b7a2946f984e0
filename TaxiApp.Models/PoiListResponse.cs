/*
 * Holds a sequence of PoiModel entries; unlike the other replies it does not inherit BaseResponse.
 */
using System.Collections.Generic;

namespace TaxiApp.Models
{
    public class PoiListResponse
    {
        public IEnumerable<PoiModel> Pois { get; set; }
    }
}
