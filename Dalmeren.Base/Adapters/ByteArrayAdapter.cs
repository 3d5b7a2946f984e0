/*
 * Finds the first position, at or after start_index, where the needle bytes occur in the haystack,
 * or -1 if there is none.
 */
namespace Dalmeren.Base.Adapters
{
    public class ByteArrayAdapter
    {
        public static int Search(byte[] haystack, byte[] needle, int start_index)
        {
            int l_needle_length = needle.Length;
            // The loop stops at haystack length minus needle length, so haystack[i + k] stays in
            // range; for example, 10 and 3 give a last start of 7.
            for (int l_calc_last_index = haystack.Length - l_needle_length, i = start_index; i <= l_calc_last_index; i++)
            {
                var k = 0;
                for (; k < l_needle_length; k++)
                {
                    if (needle[k] != haystack[i + k])
                        break;
                }

                if (k == l_needle_length)
                    return i;
            }
            return -1;
        }
    }
}
