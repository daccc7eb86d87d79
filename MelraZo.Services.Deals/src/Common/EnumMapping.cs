using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelraZo.Services.Deals.Common
{
    /// <summary>
    /// Translate a C# enum to string and vice versa
    /// Because of:
    /// 1) Json.NET converts Enum as integer whereas web API expects string
    /// 2) Enum.ToString() returns the literal name of the Enum member,
    /// which differs from web API string format
    /// </summary>
    static class EnumMapping
    {
        /// <summary>
        /// Lookups scan this table in order and take the first match, so a string or enum value
        /// listed twice resolves to its earliest entry.
        /// </summary>
        static EnumMappingItem[] _items = new EnumMappingItem[] 
        { 

        };

        public static bool CanStringToEnum<T>(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            // Matching also checks the enum type, so two enum types may share the same service
            // string.
            return _items.FirstOrDefault(p => p.StringValue == s && p.EnumValue is T) != null;
        }

        public static T StringToEnum<T>(string s, T defaultValue)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            var item = _items.FirstOrDefault(p => p.StringValue == s && p.EnumValue is T);
            if (item == null)
            {
                return defaultValue;
            }
            return (T)item.EnumValue;
        }

        public static string EnumToString(object e)
        {
            // Equals on a boxed enum also compares its type, so a value from a different enum type
            // with the same number does not match.
            var item = _items.FirstOrDefault(p => p.EnumValue.Equals(e));
            if (item == null)
            {
                throw new EnumMappingItemNotFoundException { EnumValue = e };
            }
            return item.StringValue;
        }

        public static string EnumsToString(IEnumerable es)
        {
            var sb = new StringBuilder();
            foreach (var e in es)
            {
                sb.Append(EnumToString(e));
                sb.Append(',');
            }
            // The trailing comma is dropped only when something was appended; an empty sequence
            // gives "".
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
