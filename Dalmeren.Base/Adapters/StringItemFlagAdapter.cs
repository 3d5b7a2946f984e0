/*
 * Maps string items to bit flags by their position in a fixed list: the item at index i becomes 1
 * shifted left by i. An array of items combines their flags with OR. An item that is not in the
 * list, or any item when the list is null, maps to bit 62.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalmeren.Base.Adapters
{
    public class StringItemFlagAdapter
    {
        private IEnumerable<string> stringItems;

        private StringItemFlagAdapter() { }

        public StringItemFlagAdapter(IEnumerable<string> stringItems)
        {
            this.stringItems = stringItems;
        }

        public int GetItemPosition(string findItem)
        {
            if (stringItems == null)
                return -1;

            for (var i=0; i < stringItems.Count(); i ++)
            {
                // If the list holds duplicates, the first index found wins.
                if (stringItems.ElementAt(i) == findItem)
                    return i;
            }

            return -1;
        }

        public long GetFlag(string findItem)
        {
            int i = GetItemPosition(findItem);

            if (i >= 0)
                return 1L << i;

            // An unknown item, such as "x" in the list "a","b", returns 2^62 instead of 0.
            return (long)Math.Pow(2, 62);
        }

        public long GetFlag(string[] findItems)
        {
            if (findItems == null)
                return 0;

            long result = 0;
            foreach (var item in findItems)
            {
                result |= GetFlag(item);
            }

            return result;
        }
    }
}
