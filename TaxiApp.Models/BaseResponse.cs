/*
 * Extends BaseRequest with a Success flag, so responses also carry the request fields.
 */
namespace TaxiApp.Models
{
    public class BaseResponse : BaseRequest
    {
        public bool Success { get; set; }
    }
}
