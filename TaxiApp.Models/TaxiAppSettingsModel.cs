/*
 * Bundles VIP, ordering, backend and company settings, each created empty by the constructor so
 * nested reads do not hit null until a section is replaced, plus a web server URL and the FlagsA
 * number. TaxiAppSettingsFlagValue is a long enum whose ScreenAlwaysOn bit is 1 << 12 = 4096.
 */
namespace TaxiApp.Models
{
    public enum TaxiAppSettingsFlagValue : long
    {
        None = 0,
        ScreenAlwaysOn = 1 << 12,
    }

    public class TaxiAppSettingsModel
    {
        public SettingsVipModel Vip { get; set; }
        public SettingsOrderingModel Ordering { get; set; }
        public SettingsBackendModel Backend { get; set; }
        public SettingsCompanyModel Company { get; set; }
        public string WebServerUrl { get; set; }
        public long FlagsA { get; set; }

        public TaxiAppSettingsModel()
        {
            Company = new SettingsCompanyModel();
            Backend = new SettingsBackendModel();
            Ordering = new SettingsOrderingModel();
            Vip = new SettingsVipModel();
        }
    }
}
