/*
 * Lenient converters from JSON tokens to CLR values. A null token, or a token type a method does
 * not handle, yields a default (DateTime.MinValue, 0, false or null) instead of throwing. Numeric
 * tokens are cast directly. String tokens are parsed with the en-us culture, except dates, which
 * use the current culture via TryParse. Empty strings give the same default; malformed strings
 * throw in the number, size and bool converters but give MinValue for dates.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelraZo.Services.Deals.Common
{
    static class JTokenExtensions
    {
        /// <summary>
        /// Unix epoch in UTC; numeric date tokens count seconds from here.
        /// </summary>
        private static readonly DateTime UTCTimeBase = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
        private static readonly CultureInfo CultureUS = new CultureInfo("en-us");
        /// <summary>
        /// Captures a leading number with an optional decimal part and the letters after it, so
        /// '1.5 GB' gives num '1.5' and unit 'GB'; the unit group may match empty.
        /// </summary>
        private static readonly Regex SizeRegex = new Regex(@"^(?<num>\d+\s*(\.\s*\d+)?)\s*(?<unit>[a-z,A-Z]*)");

        public static DateTime ToDateTime(this JToken t)
        {
            if (t == null)
            {
                return DateTime.MinValue;
            }

            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                // Numeric dates are Unix seconds: 86400 becomes one day past the epoch with Kind
                // Utc, unlike parsed strings, whose Kind depends on the text.
                return UTCTimeBase.AddSeconds((long)t);
            }
            else if (t.Type == JTokenType.String)
            {
                string s = (string)t;
                if (String.IsNullOrEmpty(s))
                {
                    return DateTime.MinValue;
                }
                DateTime f;
                if (DateTime.TryParse(s, out f))
                {
                    return f;
                }
            }
            return DateTime.MinValue;
        }

        public static int ToInt(this JToken t)
        {
            if (t == null)
            {
                return 0;
            }

            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return (int)t;
            }
            else if (t.Type == JTokenType.String)
            {
                string s = (string)t;
                if (String.IsNullOrEmpty(s))
                {
                    return 0;
                }
                // Throws FormatException for non-numeric text and OverflowException beyond int
                // range; decimals such as '1.5' also throw, unlike Float tokens, which are cast.
                return int.Parse(s, CultureUS);
            }
            return 0;
        }

        public static long ToLong(this JToken t)
        {
            if (t == null)
            {
                return 0;
            }

            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return (long)t;
            }
            else if (t.Type == JTokenType.String)
            {
                string s = (string)t;
                if (String.IsNullOrEmpty(s))
                {
                    return 0;
                }
                return long.Parse(s, CultureUS);
            }
            return 0;
        }

        //在API中，当不支持字节量的API会返回类似：“GB/MB” 等等的形式
        public static long ToByteSize(this JToken t)
        {
            if (t == null)
            {
                return 0;
            }

            // Plain numbers are taken as a byte count already.
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return (long)t;
            }
            else if (t.Type == JTokenType.String)
            {
                string s = ((string)t).Trim();
                if (String.IsNullOrEmpty(s))
                {
                    return 0;
                }
                else if ("-" == s) //EG: 888豪华版 的显示是 '-'  那么我就返回一个0的MinSize
                {
                    return 0;
                }

                // Only the start is anchored, so text after the unit is ignored; a string with no
                // leading digit fails the match and throws.
                var m = SizeRegex.Match(s);
                var num = m.Groups["num"];
                var unit = m.Groups["unit"];
                if (!m.Success || !num.Success)
                {
                    throw new FormatException(String.Format("Size format error: {0}", s));
                }

                var d = Double.Parse(num.Value, CultureUS);
                if (!unit.Success)
                {
                    return (long)d;
                }

                // Units are case-insensitive and binary: '1.5 GB' gives 1.5 * 1024^3 = 1610612736.
                // An empty or unknown unit such as 'x' leaves the number as bytes, and the cast
                // truncates toward zero.
                switch (unit.Value.ToLowerInvariant())
                {
                    case "b":
                    case "bytes":
                        return (long)d;
                    case "k":
                    case "kb":
                        return (long)(d * 1024);
                    case "m":
                    case "mb":
                        return (long)(d * 1024 * 1024);
                    case "g":
                    case "gb":
                        return (long)(d * 1024 * 1024 * 1024);
                    case "t":
                    case "tb":
                        return (long)(d * 1024 * 1024 * 1024 * 1024);
                    default:
                        return (long)d;
                }
            }
            return 0;
        }

        public static double ToDouble(this JToken t)
        {
            if (t == null)
            {
                return 0;
            }

            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return (double)t;
            }
            else if (t.Type == JTokenType.String)
            {
                string s = (string)t;
                if (String.IsNullOrEmpty(s))
                {
                    return 0;
                }
                // Parsing with en-us fixes '.' as the decimal separator regardless of machine
                // culture.
                return double.Parse(s, CultureUS);
            }
            return 0;
        }

        public static bool ToBool(this JToken t)
        {
            if (t == null)
            {
                return false;
            }

            if (t.Type == JTokenType.Boolean)
            {
                return (bool)t;
            }
            else if (t.Type == JTokenType.String)
            {
                string s = (string)t;
                if (String.IsNullOrEmpty(s))
                {
                    return false;
                }
                // bool.Parse accepts only 'true' or 'false' in any case, with surrounding
                // whitespace; text such as '1' or 'yes' throws.
                return bool.Parse(s);
            }
            // Numeric tokens are not treated as truthy: 1 returns false here.
            return false;
        }

        public static string ToText(this JToken t)
        {
            if (t == null) return null;

            if (t.Type == JTokenType.String)
                return t.Value<string>();

            // Non-string scalars such as numbers, booleans and dates are rendered with their
            // value's ToString, which follows the current culture; arrays and objects return null.
            if (t is JValue)
            {
                var val = (t as JValue).Value;
                return val != null ? val.ToString() : null;
            }

            return null;
        }
    }
}
