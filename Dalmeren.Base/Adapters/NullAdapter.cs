using System;

namespace Dalmeren.Base.Adapters
{
    /// <summary>
    /// Class for forcing normal types (bool, long, int, double, string)
    /// to a new-type meaning nullable type (bool?, long?, int?, double?, string)
    /// if nullable type values are null or zero
    /// </summary>
    public class NullAdapter
    {
        /// <summary>
        /// Each overload returns defaultValue only when source is null; a zero or empty value
        /// passes through unchanged.
        /// </summary>
        public static bool Get(bool? source, bool defaultValue = false)
        {
            return source == null ? defaultValue : (bool)source;
        }

        public static long Get(long? source, long defaultValue = 0)
        {
            return source == null ? defaultValue : (long)source;
        }

        public static int Get(int? source, int defaultValue = 0)
        {
            return source == null ? defaultValue : (int)source;
        }

        public static double Get(double? source, double defaultValue = 0)
        {
            return source == null ? defaultValue : (double)source;
        }

        public static float Get(float? source, float defaultValue = 0)
        {
            return source == null ? defaultValue : (float)source;
        }

        public static DateTime Get(DateTime? source, DateTime defaultValue)
        {
            return source == null ? defaultValue : (DateTime)source;
        }

        /// <summary>
        /// DateTime.MinValue stands for "no value" here.
        /// </summary>
        public static DateTime Get(DateTime? source)
        {
            return source == null ? DateTime.MinValue : (DateTime)source;
        }

        /// <summary>
        /// An empty string is returned as is, not replaced by defaultValue.
        /// </summary>
        public static string Get(string source, string defaultValue = "")
        {
            return source == null ? defaultValue : source;
        }
    }
}
