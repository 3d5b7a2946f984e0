/*
 * Adds a read-only two-line text form of the stored address.
 */
namespace TaxiApp.Models
{
    internal class OrderCountItemEx : OrderCountItem
    {
        public string AddressLines
        {
            get
            {
                // Street "Main", HouseNumber "5", PostalCode "12345" and City "Town" give "Main
                // 5\n12345 Town"; a null part becomes empty text.
                return $"{Street} {HouseNumber}\n{PostalCode} {City}";
            }
        }
    }
}
