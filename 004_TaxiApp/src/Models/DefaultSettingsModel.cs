namespace TaxiApp.Models
{
    public class DefaultSettingsModel
    {
        public static string AppApiKey = "YOUR_APP_API_KEY";
        /// <summary>
        /// Fixed base URL TaxiAppSettingsService uses to fetch the remote settings.
        /// </summary>
        public static string BaseUrl => "https://taxiapp.example";
    }
}
