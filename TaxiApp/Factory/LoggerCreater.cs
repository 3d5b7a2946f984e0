using Serilog;

namespace TaxiApp.Factory
{
    public static class LoggerCreater
    {
        /// <summary>
        /// Sets Serilog's global logger; events go to Seq only when a URL is given.
        /// </summary>
        public static void Create(string seqUrl, string apiKey)
        {
            var configuration = new LoggerConfiguration().MinimumLevel.Debug();
            if (!string.IsNullOrWhiteSpace(seqUrl))
            {
                configuration = configuration.WriteTo.Seq(seqUrl, apiKey: apiKey);
            }
            Log.Logger = configuration.CreateLogger();
        }
    }
}
