namespace TaxiApp.Models
{
    /// <summary>
    /// From Xamarin Essentials
    /// </summary>
    public class DeviceModel
    {
        /// <summary>
        /// Each property is filled from the DeviceInfo member named beside it and is sent as plain
        /// text.
        /// </summary>
        public string Model { get; set; } // DeviceInfo.Model

        public string Manufacturer { get; set; } // DeviceInfo.Manufacturer

        public string Name { get; set; } // DeviceInfo.Name

        public string VersionString { get; set; } // DeviceInfo.VersionString

        public string Platform { get; set; } // DeviceInfo.Platform

        public string Idiom { get; set; } // DeviceInfo.Idiom

        public string DeviceType { get; set; } // DeviceInfo.DeviceType
    }
}
