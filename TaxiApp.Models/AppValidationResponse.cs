/*
 * Payload with the API key and phone number plus a validation code.
 */
namespace TaxiApp.Models
{
    public class AppValidationResponse
    {
        public string ApiKey { get; set; }
        public string PhoneNumber { get; set; }
        public string ValidationCode { get; set; }
    }
}
