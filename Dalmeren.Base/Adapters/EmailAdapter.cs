using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dalmeren.Base.Adapters
{
    public class EmailAdapter
    {
        /// <summary>
        /// Checks whether an email is valid or not
        /// </summary>
        /// <returns></returns>
        public static bool IsValid(string email)
        {
            // Group 1 is the "@" and group 2 the domain; only the domain is converted to ASCII
            // (punycode).
            string DomainMapper(Match match)
            {
                // IdnMapping class with default property values.
                var idn = new IdnMapping();

                string domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }

            // check for empty email
            if (string.IsNullOrWhiteSpace(email))
                return false;

            // use IdnMapping class to convert Unicode domain names.
            try
            {
                // GetAscii throws ArgumentException for an invalid domain, which is caught below
                // as "not valid".
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            // return true if email is in valid e-mail format.
            try
            {
                return Regex.IsMatch(email,
                                     @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                                     RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}
