using System;
using System.Collections.Generic;
using System.Linq;
using Dalmeren.Base.Adapters;



namespace Dalmeren.Base.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Never throws for a start past the end: returns "" there, and clamps length to what
		/// remains. Only a null text returns null.
		/// </summary>
		public static string SafeSubString(this string text, int start, int length) {
			if (text == null)
				return null;
			if (text.Length > start) {
				if ((text.Length - start) > length)
					return text.Substring(start, length);
				else
					return text.Substring(start);
			} else {
				return "";
			}
		}

        public static List<string> SplitIntoChunks(this string text, int chunkSize) {
            List<string> output = new List<string>();
            var i = 0;
            // The last chunk may be shorter; e.g. "abcde" with size 2 gives "ab","cd","e". A
            // chunkSize of zero or less never advances i.
            while (i < text.Length) {
                int len = Math.Min(chunkSize, text.Length - i);
                output.Add(text.Substring(i, len));
                i += len;
            }
            return output;
        }

        /// <summary>
        /// Expands "1,3-5" to 1,3,4,5. A leading sign is kept on the first number, so "-2-1" gives
        /// -2..1. Unparseable parts throw, and a range with End &lt; Start makes Enumerable.Range
        /// throw.
        /// </summary>
        public static IEnumerable<int> ExpandIntRange(this string s) {
			
			return s.Split( new char[] { ',' } ).Select( rangeText => {
				
				if( int.TryParse( rangeText, out int number ) ) {
					return new {
						Start = number,
						End = number,
					};

				} else {

					string startText = new string( ( "+-".Any( c => rangeText[0] == c )
						? rangeText.Take( 1 ).Concat( rangeText.Skip( 1 ).TakeWhile( char.IsDigit ) )
						: rangeText.TakeWhile( char.IsDigit ) ).ToArray() );
					// Skips the start number and the single separator character after it.
					rangeText = rangeText.Substring( startText.Length + 1, rangeText.Length - startText.Length - 1 );
					return new {
						Start = int.Parse( startText ),
						End = int.Parse( rangeText ),
					};

				}

			} )
			.SelectMany( c => Enumerable.Range( c.Start, c.End - c.Start + 1 ) );

		}

		[Obsolete("IsInRange is deprecated, please use IsValueAllowed instead.")]
		public static bool IsInRange(this string s, int value) {
			if (string.IsNullOrWhiteSpace(s))
				return false;
			try {
				// Spaces are removed and both ',' and ';' separate entries; a part with a dash is
				// an inclusive range.
				foreach (var str in s.Replace(" ", "").Split(new char[] { ',', ';' })) {
					var tmpS = str.Split(new char[] { '-' });
					int start = StringAdapter.CopyToInt(tmpS.First());
					if (tmpS.Count() > 1) {
						int end = StringAdapter.CopyToInt(tmpS.Skip(1).First());
						if (value < start || value > end)
							continue;
						return true;
					}
					if (start == value)
						return true;
				}
			} catch (Exception) {
			}
			return false;
		}

		[Obsolete("IsInRange is deprecated, please use IsValueAllowed instead.")]
		public static bool IsInRange(this string s, long value) {
			if (string.IsNullOrWhiteSpace(s))
				return false;
			try {
				foreach (var str in s.Replace(" ", "").Split(new char[] { ',', ';' })) {
					var tmpS = str.Split(new char[] { '-' });
					long start = StringAdapter.CopyToLong(tmpS.First());
					if (tmpS.Count() > 1) {
						long end = StringAdapter.CopyToLong(tmpS.Skip(1).First());
						if (value < start || value > end)
							continue;
						return true;
					}
					if (start == value)
						return true;
				}
			} catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// Reformat s to be presented with pretty spacings
		/// </summary>
		public static string ReformatIntRange(this string s) {
			if (string.IsNullOrWhiteSpace(s))
				return s;
			string ret = "";
			try {
				// Normalises e.g. "1 - 3; 5" to "1-3,5".
				foreach (var str in s.Replace(" ", "").Split(new char[] { ',', ';' })) {
					var tmpS = str.Split(new char[] { '-' });
					int start = StringAdapter.CopyToInt(tmpS.First());
					if (tmpS.Count() > 1) {
						int end = StringAdapter.CopyToInt(tmpS.Skip(1).First());
						ret = ret + string.Format("{0}-{1},", start, end);
						continue;
					}
					ret = ret + string.Format("{0},", start);
				}
			} catch (Exception) {
			}
			// On a parse failure the text built so far is still returned.
			return ret.TrimEnd(new char[] { ',' });
		}

		/// <summary>
		/// Converts the value of the current string object to a long integer
		/// </summary>
		/// <param name="source">(N/A)</param>
		/// <param name="defaultValue">(N/A)</param>
		/// <returns>A long integer equivalent to the value of the source argument.</returns>
		public static long GetLong(this string source, long defaultValue = 0) {
			return StringAdapter.CopyToLong(source, defaultValue);
		}

		/// <summary>
		/// Converts the value of the current string object to an integer
		/// </summary>
		/// <param name="source">(N/A)</param>
		/// <param name="defaultValue">(N/A)</param>
		/// <returns>A long integer equivalent to the value of the source argument.</returns>
		public static long GetInt(this string source, int defaultValue = 0) {
			return StringAdapter.CopyToInt(source, defaultValue);
		}


		/// <summary>
		/// Converts the substrings contained in current string object (separated by comma) to a long integer list
		/// </summary>
		/// <param name="source">(N/A)</param>
		/// <returns>A long integer list.</returns>
		public static List<long> GetLongs(this string source) {
			if (string.IsNullOrEmpty(source))
				return new List<long>();
			try {
				return source.Split(',').ToList().Select(i => StringAdapter.CopyToLong(i)).ToList();
			} catch (Exception) {
				return new List<long>();
			}
		}

		/// <summary>
		/// Converts the substrings contained in current string object (separated by comma) to an integer list
		/// </summary>
		/// <param name="source">(N/A)</param>
		/// <returns>A long integer list.</returns>
		public static List<int> GetInts(this string source) {
			if (string.IsNullOrEmpty(source))
				return new List<int>();
			try {
				// Any failure discards the whole list instead of returning partial results.
				return source.Split(',').ToList().Select(i => StringAdapter.CopyToInt(i)).ToList();
			} catch (Exception) {
				return new List<int>();
			}
		}

		/// <summary>
		/// Converts current list object (integer values) to a comma separrated string 
		/// </summary>
		/// <param name="source">-(N/A)
		/// <returns>String expression.</returns>
		public static string GetString(this List<int> source, string separator = ",") {
			if (source != null)
				return string.Join(separator, source);
			return null;
		}

		/// <summary>
		/// Converts current list object (long integer values) to a comma separrated string 
		/// </summary>
		/// <param name="source">-(N/A)
		/// <returns>String expression.</returns>
		public static string GetString(this List<long> source, string separator = ",") {
			if (source != null)
				return string.Join(separator, source);
			return null;
		}


		/// <summary>
		/// Check if IMEI is valid
		/// </summary>
		/// <param name="source">-(N/A)
		/// <returns>true/false.</returns>
		public static bool IsImeiValid(this string imei)
		{
			//IMEI of 14 or 16 character long require LUHN calculation
			//http://en.wikipedia.org/wiki/Luhn_algorithm

			try
			{
				int total = 0;
				int last = imei.Length - 1;

				// Only 15 or 17 characters are checked; the last is the Luhn check digit.
				if ((imei.Length == 15 || imei.Length == 17))
				{
					for (int i = 0; i < last; i++)
					{
						// Odd positions (0-based) are doubled; for 5..9, (2d % 10) + 1 equals the
						// digit sum of 2d, e.g. 7 → 14 → 5.
						if (i % 2 != 0) //double every second digit
						{
							int temp = int.Parse(imei[i].ToString());
							if (temp >= 5)
							{
								temp = (((temp*2) % 10)+1);
							}
							else
							{
								temp = temp*2;
							}
							
							total += temp;
						}
						else
						{
							total += int.Parse(imei[i].ToString());
						}
					}

					int check = 0;

					// check becomes the amount needed to reach a multiple of ten, e.g. total 52
					// gives 8; a total already divisible gives 0.
					for (int i = 1; total % 10 != 0; i++)
					{
						total = total + 1;
						check = i;
					}

					var lastDigit = (int) char.GetNumericValue(imei[last]);

					if (check == lastDigit)
						return true;
					else
						return false;
				}
			}
			catch(Exception)
			{ }

			return false;
		}

		private static bool IMEICheck(string imei)
		{
			if (imei.Length != 15)
				return false;

			string lastStr = imei.Substring(14, 1);

			imei = imei.Remove(14, 1);
			int tot = 0;
			int totOne = 0; // add all the digits of the odd positions 
			int totTwo = 0;
			int second = 0;
			for (int i = 0; i < imei.Length; i++)
			{
				if (i % 2 == 0)
				{
					tot += int.Parse(imei[i].ToString());
				}
			}
			for (int i = 0; i < imei.Length; i++)
			{
				if (i % 2 == 1)
				{
					second = int.Parse(imei[i].ToString());
					if (second >= 5)
					{
						second = (((second*2) % 10)+1);
					}
					else
					{
						second = second*2;
					}
					
					totOne += second;
				}
			}
			totTwo = tot + totOne; // adding both even and odd

			for (int j = 1; totTwo % 10 != 0; j++)
			{
				totTwo = totTwo + 1;
			}
			return false;
		}

		public static string TrimEnd(this string source, string value)
		{
			// Removes only the last occurrence of value, and only when source ends with it; e.g.
			// "a.b.b" minus ".b" gives "a.b".
			if (!source.EndsWith(value))
				return source;
			return source.Remove(source.LastIndexOf(value));
		}
	}
}
