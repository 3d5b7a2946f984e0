/*
 * Order list request carrying only the inherited BaseRequest fields.
 */
namespace TaxiApp.Models
{
    public class OrderListRequest : BaseRequest
    {
    }
}
