using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// A collection of extension methods for the JavaScript JSON object model.
    /// </summary>
    public static class JTokenExtensions
    {
        /// <summary>
        /// Extends converting to the 4 bytes signed integer ECMA-262 (ECMAScript) number type.
        /// </summary>
        /// <param name="t">The object that was converted to this JSON object model.</param>
        /// <returns>Returns it's integer value.</returns>
        public static int ToInt(this JToken t)
        {
            // Null, empty strings and non-numeric token types all map to 0; a non-numeric string
            // makes int.Parse throw.
            if (t == null)
                return 0;
            // The cast goes through Newtonsoft's explicit conversion, so a Float token is
            // converted rather than rejected.
            if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer)
                return (int)t;
            else if (t.Type == JTokenType.String)
            {
                var value = (string)t;
                if (string.IsNullOrEmpty(value))
                    return 0;
                else
                    return int.Parse(value, CultureUS);
            }
            return 0;
        }

        /// <summary>
        /// Extends converting to the 8 bytes signed integer ECMA-262 (ECMAScript) number type.
        /// </summary>
        /// <param name="t">The object that was converted to this JSON object model.</param>
        /// <returns>Returns it's integer value.</returns>
        public static long ToLong(this JToken t)
        {
            // Same rules as ToInt but with a 64-bit range; null, empty strings and other token
            // types give 0.
            if (t == null)
                return 0L;
            if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer)
                return (long)t;
            else if (t.Type == JTokenType.String)
            {
                var value = (string)t;
                if (string.IsNullOrEmpty(value))
                    return 0L;
                else
                    return long.Parse(value, CultureUS);
            }
            return 0L;
        }

        /// <summary>
        /// Shared by every parse in this class so that "." is always the decimal separator.
        /// </summary>
        private static CultureInfo CultureUS = new CultureInfo("en-us");

        /// <summary>
        /// Captures a leading number, possibly with a fraction and spaces, then an optional run of
        /// letters; anything after those letters is ignored.
        /// </summary>
        private static Regex SizeRegex = new Regex(@"^(?<num>\d+\s*(\.\s*\d+)?)\s*(?<unit>[a-z,A-Z]*)");

        /// <summary>
        /// Parse io-size string to long int.
        /// </summary>
        public static long ToByteSize(this JToken t)
        {
            if (t == null)
                return 0L;
            if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer)
                return (long)t;
            else if (t.Type == JTokenType.String)
            {
                // Surrounding whitespace is removed so " 10 MB " parses.
                var value = ((string)t).Trim();
                if (string.IsNullOrEmpty(value))
                    return 0L;
                else if ("-" == value)
                    return 0L;
                else
                {
                    var m = SizeRegex.Match(value);
                    var numGroup = m.Groups["num"];
                    var unitGroup = m.Groups["unit"];

                    // Input that does not start with a digit throws FormatException.
                    if (!m.Success || !numGroup.Success)
                        throw new FormatException(string.Format("Size format error: {0}", value));

                    // Internal spaces such as "1 . 5" are not accepted by double.Parse.
                    var v = double.Parse(numGroup.Value, CultureUS);

                    if (!unitGroup.Success)
                        return (long)v;

                    // Units use powers of 1024, for example "1.5 MB" gives 1.5 * 1048576 =
                    // 1572864; a fraction of a byte is truncated.
                    switch (unitGroup.Value.ToLowerInvariant())
                    {
                        case "b":
                        case "bytes":
                            return (long)v;
                        case "k":
                        case "kb":
                            return (long)((double)v * 1024);
                        case "m":
                        case "mb":
                            return (long)((double)v * 1024 * 1024);
                        case "g":
                        case "gb":
                            return (long)((double)v * 1024 * 1024 * 1024);
                        case "t":
                        case "tb":
                            return (long)((double)v * 1024 * 1024 * 1024 * 1024);
                        // Unknown units fall back to a plain byte count, so "5 xyz" gives 5.
                        default:
                            return (long)v;
                    }
                }
            }
            return 0L;
        }

        /// <summary>
        /// Extends converting to total decimal-to-binary encoding ECMA-262 (ECMAScript) floating point.
        /// </summary>
        /// <param name="t">The object that was converted to this JSON object model.</param>
        /// <returns>Returns it's float value.</returns>
        public static double ToDouble(this JToken t)
        {
            // Null, empty strings and other token types give 0.
            if (t == null)
                return 0f;

            if (t.Type == JTokenType.Float || t.Type == JTokenType.Integer)
                return (double)(double)t;
            else if (t.Type == JTokenType.String)
            {
                var value = (string)t;
                if (string.IsNullOrEmpty(value))
                    return 0f;
                else
                    return double.Parse(value, CultureUS);
            }
            return 0f;
        }

        /// <summary>
        /// Extends converting to built-in Boolean data type.
        /// </summary>
        /// <param name="t">The object that was converted to this JSON object model.</param>
        /// <returns>Returns it's boolean value.</returns>
        public static bool ToBool(this JToken t)
        {
            if (t == null)
                return false;
            // Only Boolean tokens and strings are read; numbers such as 1 give false.
            if (t.Type == JTokenType.Boolean)
                return (bool)t;
            else if (t.Type == JTokenType.String)
            {
                var value = (string)t;
                if (string.IsNullOrEmpty(value))
                    return false;
                else
                    return bool.Parse(value);
            }
            return false;
        }

        /// <summary>
        /// Extends converting to text.
        /// </summary>
        /// <param name="t">The object that was converted to this JSON object model.</param>
        /// <returns>Returns it's text value.</returns>
        public static string ToText(this JToken t)
        {
            // Gives null for null, for a JSON null and for containers such as objects and arrays.
            if (t == null)
                return null;

            if (t.Type == JTokenType.String)
                return t.Value<string>();
            else if (t is JValue)
            {
                var value = (t as JValue).Value;
                if (value != null)
                    return value.ToString();
                return null;
            }
            return null;
        }
    }
}
