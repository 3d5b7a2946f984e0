/*
 * Request naming the order to cancel by its numeric CancelId.
 */
namespace TaxiApp.Models
{
    public class OrderCancelRequest : BaseRequest
    {
        public long CancelId { get; set; }
    }
}
