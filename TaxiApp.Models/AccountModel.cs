/*
 * Plain data holder pairing an account name with an account number.
 */
namespace TaxiApp.Models
{
    public class AccountModel
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }
}
