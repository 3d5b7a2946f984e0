namespace TaxiApp.Models
{
    /// <summary>
    /// Payment choice attached to an order insert.
    /// </summary>
    public class PaymentModel
    {
        /// <summary>
        /// User chose any of the prepaid options
        /// </summary>
        public bool Prepaid { get; set; }
        /// <summary>
        /// MobilePay, CreditCard, or.. whatever
        /// </summary>
        public string PrepaidType { get; set; }
        /// <summary>
        /// Real deal, money payment, limited by paymentIsLive, also billing needs to be setup correctly
        /// </summary>
        public int PrepaidCents { get; set; }
    }
}
