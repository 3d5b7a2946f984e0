/*
 * A SettingsOrderingQuality with a flag telling whether it is selected.
 */
namespace TaxiApp.Models
{
    public class SelectQuality : SettingsOrderingQuality
    {
        public bool Selected { get; set; }
    }
}
