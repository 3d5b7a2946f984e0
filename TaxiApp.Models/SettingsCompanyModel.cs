/*
 * Company settings: name, phone number and office id, all strings.
 */
namespace TaxiApp.Models
{
    public class SettingsCompanyModel
    {
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string OfficeId { get; set; }

    }
}
