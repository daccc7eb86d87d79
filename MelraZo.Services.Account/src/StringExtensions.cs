using System;
using System.Text;

namespace MelraZo.Services.Account
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Converts a timestring into a DateTime.
        /// </summary>
        /// <param name="s">The input string</param>
        /// <param name="defaultValue">The value to use when the converstion fails</param>
        /// <returns>The converted DateTime value</returns>
        public static DateTime ToDateTime(this string s, DateTime? defaultValue = null)
        {
            // A null defaultValue means DateTime.MinValue is returned for empty or unparsable
            // input.
            DateTime dt = defaultValue ?? DateTime.MinValue;

            if(string.IsNullOrEmpty(s))
            {
                return dt;
            }

            DateTime ret;
            // Parsing follows the current culture's date formats.
            if (DateTime.TryParse(s, out ret))
            {
                return ret;
            }

            return dt;
        }

        /// <summary>Converts a timestring into a DateTime converted to local time.</summary>
        /// <param name="s">The input string</param>
        /// <param name="defaultValue">The value to use ot the converstion fails</param>
        /// <returns>The converted datetime value</returns>
        public static DateTime ToLocalTime(this string s, DateTime? defaultValue = null)
        {
            DateTime dt = defaultValue ?? DateTime.MinValue;
            DateTime initial = DateTime.MinValue;
            // MinValue marks failure here, so input that parses to exactly DateTime.MinValue also
            // returns the default.
            DateTime response = s.ToDateTime(initial);
            if(response == initial)
            {
                return dt;
            }

            // A parsed time with no zone is treated as UTC by ToLocalTime.
            return response.ToLocalTime();
        }
        /// <summary>
        /// Performs a URL Escape, escaping strings longer than 32766 characters in chunks.
        /// </summary>
        /// <param name="s">string to be encoded</param>
        /// <returns>Url encoded string</returns>
        public static string UrlEncode(this string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("input");
            }

            // Uri.EscapeDataString rejects longer input on .NET Framework, so longer strings are
            // escaped in chunks of 32766 characters.
            if (s.Length <= 32766)
            {
                return Uri.EscapeDataString(s);
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder(s.Length * 2);
                int positionInValue = 0;
                while (positionInValue < s.Length)
                {
                    int subValueLength = Math.Min(s.Length - positionInValue, 32766);
                    string subValue = s.Substring(positionInValue, subValueLength);
                    stringBuilder.Append(Uri.EscapeDataString(subValue));
                    positionInValue += subValue.Length;
                }

                return stringBuilder.ToString();
            }
        }
    }
}
