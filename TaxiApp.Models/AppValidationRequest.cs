/*
 * Plain request payload carrying an API key together with a phone number.
 */
namespace TaxiApp.Models
{
    public class AppValidationRequest
    {
        public string ApiKey { get; set; }
        public string PhoneNumber { get; set; }
    }
}
