/*
 * Parses brace-wrapped, comma-separated text such as "{1,2,3}" into a string or int array. The
 * overloads that take a default strip one trailing "}" and one leading "{", then split on commas.
 * The int overload also parses each item. Any exception leaves the default as the result. The
 * one-argument overloads pass null as the default.
 */
using System;
using System.Collections.Generic;

namespace Dalmeren.Base.Adapters
{
    public class DbArrayAdapter
    {
        public static string[] GetStringArray1d(string source, string[] defaultValue)
        {
            // This default is returned if anything below throws, but a null or empty source
            // returns null instead.
            string[] result = defaultValue;

            try
            {
                // mustn't be empty
                if (source == null || source.Length < 1)
                    return null;
                    
                // remove last character "}"
                if (source.EndsWith("}"))
                    source = source.Remove(source.Length - 1, 1);

                // remove 1st character "{" 
                if (source.StartsWith("{"))
                    source = source.Remove(0, 1);

                // Items are not trimmed, so "{a, b}" yields "a" and " b".
                result = source.Split(',');
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static string[] GetStringArray1d(string source)
        {
            return GetStringArray1d(source, null);
        }

        public static int[] GetIntArray1d(string source, int[] defaultValue)
        {
            var result = defaultValue;

            try
            {
                // mustn't be empty
                if (source == null || source.Length < 1)
                    return null;
                    
                // remove last character "}"
                if (source.EndsWith("}"))
                    source = source.Remove(source.Length - 1, 1);

                // remove 1st character "{" 
                if (source.StartsWith("{"))
                    source = source.Remove(0, 1);

                string[] intArray = source.Split(',');

                // The items are parsed into a temporary array, so a failure on any item leaves the
                // result as the default rather than a partial array. For example, "{1,x}" fails on
                // "x", and "{}" fails because it splits into one empty item.
                var tmp = new int[intArray.Length];
                for (int i = 0; i < intArray.Length; i ++)
                {
                    tmp[i] = int.Parse(intArray[i]);
                }

                result = tmp;
            }
            catch (Exception)
            {
            }

            return result;
        }

        public static int[] GetIntArray1d(string source)
        {
            return GetIntArray1d(source, null);
        }

    }
}
