/*
 * VIP order reply whose ResponseMessage defaults to empty, not null.
 */
namespace TaxiApp.Models
{
    public class VipOrderInsertResponse : BaseResponse
    {
        public string ResponseMessage { get; set; } = "";
    }
}
