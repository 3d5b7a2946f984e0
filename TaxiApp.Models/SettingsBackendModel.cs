/*
 * Backend settings grouped as URL and key pairs; the default and validation keys are byte arrays
 * while the other keys are strings, with ValidationPhoneNumber standing alone.
 */
namespace TaxiApp.Models
{
    public class SettingsBackendModel
    {
        public string DefaultUrl { get; set; }
        public byte[] DefaultKey { get; set; }
        public string ValidationUrl { get; set; }
        public byte[] ValidationKey { get; set; }
        public string ValidationPhoneNumber { get; set; }
        public string GisUrl { get; set; }
        public string GisKey { get; set; }
        public string SeqUrl { get; set; }
        public string SeqKey { get; set; }
    }
}
