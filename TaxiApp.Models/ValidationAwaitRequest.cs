/*
 * Request sending a ValidationCode string along with the common BaseRequest fields.
 */
namespace TaxiApp.Models
{
    public class ValidationAwaitRequest : BaseRequest
    {
        public string ValidationCode { get; set; }
    }
}
