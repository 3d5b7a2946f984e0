/*
 * Takes a snapshot of the current device from Xamarin.Essentials DeviceInfo into a new
 * DeviceModel. Platform, idiom and device type are stored as their ToString text, and each call
 * reads the values afresh.
 */
using TaxiApp.Models;
using Xamarin.Essentials;

namespace TaxiApp.Factory
{
    public static class DeviceModelFactory
    {
        public static DeviceModel Create()
        {
            return new DeviceModel
            {
                Model = DeviceInfo.Model,
                Manufacturer = DeviceInfo.Manufacturer,
                Name = DeviceInfo.Name,
                VersionString = DeviceInfo.VersionString,
                Platform = DeviceInfo.Platform.ToString(),
                Idiom = DeviceInfo.Idiom.ToString(),
                DeviceType = DeviceInfo.DeviceType.ToString()
            };
        }
    }
}
