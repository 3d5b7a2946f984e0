/*
 * Reply to an order insert; ResponseMessage defaults to empty rather than null, and a double
 * confirmation flag sits alongside two button text strings.
 */
namespace TaxiApp.Models
{
    public class OrderInsertResponse : BaseResponse
    {
        public string ResponseMessage { get; set; } = "";
        public bool DoubleConfirmationRequired { get; set; }
        public string DoubleConfirmBtnAccept { get; set; }
        public string DoubleConfirmBtnCancel { get; set; }
    }
}
