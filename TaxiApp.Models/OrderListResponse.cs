/*
 * Reply holding a sequence of OrderModel entries; Orders has no default and may be null.
 */
using System.Collections.Generic;

namespace TaxiApp.Models
{
    public class OrderListResponse : BaseResponse
    {
        public IEnumerable<OrderModel> Orders { get; set; }
    }
}
