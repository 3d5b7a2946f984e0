/*
 * Ordering option record with a numeric Id plus Name and Quality strings.
 */
namespace TaxiApp.Models
{
    public class SettingsOrderingQuality
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Quality { get; set; }
    }
}
