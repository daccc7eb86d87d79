/*
 * String helpers for parsing dates, percent-encoding long text and reaching the enum mapping
 * table. ToLocalTime builds on ToDateTime, and the enum helpers forward to EnumMapping, which
 * JArrayExtensions.ToEnums uses to check, then convert.
 */
using System;
using System.Text;

namespace MelraZo.Services.Deals.Common
{
    static class StringExtensions
    {
        public static DateTime ToDateTime(this string s, DateTime? defaultValue = null)
        {
            DateTime ret = defaultValue.HasValue ? defaultValue.Value : DateTime.MinValue;
            if (String.IsNullOrEmpty(s))
            {
                return ret;
            }
            DateTime f;
            if (DateTime.TryParse(s, out f))
            {
                return f;
            }
            return ret;
        }

        public static DateTime ToLocalTime(this string s, DateTime? defaultValue = null)
        {
            DateTime ret = defaultValue.HasValue ? defaultValue.Value : DateTime.MinValue;

            DateTime minTime = DateTime.MinValue;
            // MinValue marks failure here so that the caller's default is returned without
            // conversion; a string that parses to exactly MinValue is treated as a failure too.
            var datetime = ToDateTime(s, defaultValue: minTime);
            if (datetime == minTime)
            {
                return ret;
            }
            // DateTime.ToLocalTime treats Unspecified kinds as UTC, so a string without an offset
            // is shifted by the local zone offset.
            return datetime.ToLocalTime();
        }

        // http://stackoverflow.com/questions/217902/c-sharp-uri-unescapedatastring-fails-on-large-strings
        public static string UrlEncode(this string s)
        {
            if (s == null)
                throw new ArgumentNullException("input");

            // Longer input is escaped in slices of at most 32766 characters and the results are
            // joined in order; 70000 characters become 32766, 32766 and 4468.
            if (s.Length <= 32766)
                return Uri.EscapeDataString(s);

            var sb = new StringBuilder(s.Length * 2);
            int pos = 0;

            while (pos < s.Length)
            {
                var count = Math.Min(s.Length - pos, 32766);
                var subs = s.Substring(pos, count);
                sb.Append(Uri.EscapeDataString(subs));
                pos += subs.Length;
            }

            return sb.ToString();
        }

        public static bool CanToEnum<T>(this string s)
        {
            return EnumMapping.CanStringToEnum<T>(s);
        }

        public static T ToEnum<T>(this string s, T defaultValue)
        {
            return EnumMapping.StringToEnum(s, defaultValue);
        }
    }
}
