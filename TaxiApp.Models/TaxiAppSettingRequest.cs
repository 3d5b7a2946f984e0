/*
 * Settings request whose constructor fills Device with an empty DeviceModel.
 */
namespace TaxiApp.Models
{
    public class TaxiAppSettingRequest : BaseRequest
    {
        public DeviceModel Device { get; set; }

        public TaxiAppSettingRequest()
        {
            Device = new DeviceModel();
        }
    }
}
