/*
 * Outcome of a payment: the amount in cents, whether it succeeded, and any error text.
 */
namespace TaxiApp.Models
{
    public class PaymentResult
    {
        public int PaymentCents { get; set; } = 0;
        public bool PaymentSucceeded { get; set; }
        public string PaymentErrorMessage { get; set; } = "";
    }
}
