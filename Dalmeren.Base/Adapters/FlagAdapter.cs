/*
 * Bit-flag helpers on a long: set or clear the bits of a mask, test whether any given bit is set,
 * or test whether all of them are.
 */
namespace Dalmeren.Base.Adapters
{
    public class FlagAdapter
    {
        public static long GetMaskedFlags(long source, long flagMask, bool setFlag)
        {
            if (setFlag == false)
                return source & ~flagMask;
            else
                return source | flagMask;
        }

        public static bool IsFlagSet(long source, long flagValue)
        {
            return (source & flagValue) != 0;
        }

        public static bool IsAllFlagsSet(long source, long flagValues)
        {
            // A flagValues of 0 returns true.
            return (source & flagValues) == flagValues;
        }
    }
}
