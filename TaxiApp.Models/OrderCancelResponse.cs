/*
 * Cancel reply adding nothing beyond BaseResponse's Success flag and inherited fields.
 */
namespace TaxiApp.Models
{
    public class OrderCancelResponse : BaseResponse
    {
    }
}
