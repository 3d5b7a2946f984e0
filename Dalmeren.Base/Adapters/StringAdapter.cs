/*
 * Converts strings to numbers with a fallback and reshapes multi-line text. Each Copy method uses
 * the TryParse of its target type and returns the default (0 unless one is given) when parsing
 * fails, which includes a null source. MaxLineWidth turns every line ending into "\n" and breaks
 * each line into chunks of at most maxLineWidth characters, joined with CRLF. CountLines counts
 * the pieces after splitting on the environment newline or "\n".
 */
using System;
using System.Collections.Generic;

namespace Dalmeren.Base.Adapters
{
    public class StringAdapter
    {
        public static Decimal CopyToDecimal(string source, Decimal defaultValue = 0)
        {
            decimal result = defaultValue;

            // On failure TryParse writes 0 into result, so the default has to be assigned again
            // here.
            if (!decimal.TryParse(source, out result))
                result = defaultValue;

            return result;
        }

        public static long CopyToLong(string source, long defaultValue)
        {
            long result = defaultValue;

            if (!long.TryParse(source, out result))
                result = defaultValue;

            return result;
        }

        public static long CopyToLong(string source)
        {
            return CopyToLong(source, 0);
        }

        public static int CopyToInt(string source, int defaultValue)
        {
            int result = defaultValue;

            if (!int.TryParse(source, out result))
                result = defaultValue;

            return result;
        }

        public static int CopyToInt(string source)
        {
            return CopyToInt(source, 0);
        }


        public static string MaxLineWidth(string source, int maxLineWidth)
        {
            var resultString = "";

            source = source.Replace("\r\n", "\n").Replace("\r", "\n");

            foreach (var originString in source.Split('\n'))
            {
                // add CRLF in intervalls of "maxlinewidth"
                var i = 0;
                var x = 0;
                foreach (var c in originString)
                {
                    resultString += c;

                    x++;
                    i++;

                    // The x check avoids a break when a line ends exactly on the width. For
                    // example, width 3 on "abcdef" gives "abc", CRLF, "def", with no empty line
                    // after it.
                    if (i >= maxLineWidth && x < originString.Length)
                    {
                        resultString += "\r\n";
                        i = 0;
                    }
                }
                // close line
                resultString += "\r\n";
            }
            // remove last \r\n
            if (resultString.Length >= 2)
                resultString = resultString.Remove(resultString.Length - 2, 2);    // remove CRLF

            return resultString;
        }

        public static int CountLines(string source)
        {
            return source.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None).Length;
        }
    }
}
