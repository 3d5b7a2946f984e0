namespace TaxiApp.Models
{
    public class DefaultSettingsModel
    {
        public static string AppApiKey = "YOUR_APP_API_KEY";
        /// <summary>
        /// Base URL TaxiAppSettingsService uses to fetch the remote settings; the setting
        /// TAXIAPP_BASE_URL of the device points it elsewhere.
        /// </summary>
        public static string BaseUrl => System.Environment.GetEnvironmentVariable("TAXIAPP_BASE_URL") ?? "https://taxiapp.example";
    }
}
