/*
 * Settings reply whose constructor creates a TaxiAppSettingsModel, which in turn creates its four
 * sections.
 */
namespace TaxiApp.Models
{
    public class TaxiAppSettingResponse : BaseResponse
    {
        public TaxiAppSettingsModel TaxiAppSettings { get; set; }

        public TaxiAppSettingResponse()
        {
            TaxiAppSettings = new TaxiAppSettingsModel();
        }
    }
}
