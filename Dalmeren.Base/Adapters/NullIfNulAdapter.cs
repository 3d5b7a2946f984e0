namespace Dalmeren.Base.Adapters
{
    /// <summary>
    /// Class for forcing normal types with raw-data into a new-type meaning
    /// nullable types of long, int, double and float.
    /// In other words: If source value is zero --> nullable type with null value
    /// </summary>
    public class NullIfNulAdapter
    {
        /// <summary>
        /// Zero becomes null, every other value passes through; inverse of NullAdapter for zero
        /// defaults.
        /// </summary>
        public static long? Get(long source)
        {
            return source == 0 ? (long?)null : source;
        }

        public static int? Get(int source)
        {
            return source == 0 ? (int?)null : source;
        }

        public static double? Get(double source)
        {
            // Both 0.0 and -0.0 compare equal to zero and become null.
            return source == 0 ? (double?)null : source;
        }

        public static float? Get(float source)
        {
            return source == 0 ? (float?)null : source;
        }
    }
}
