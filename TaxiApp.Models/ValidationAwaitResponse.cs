/*
 * Reply returning a validation code and a validation phone number besides Success.
 */
namespace TaxiApp.Models
{
    public class ValidationAwaitResponse : BaseResponse
    {
        public string ValidationCode { get; set; }

        public string ValidationPhoneNumber { get; set; }
    }
}
