/*
 * Turns a JSON array into a List, either through a caller-supplied converter, by a direct Value<T>
 * conversion per token, or as enum values via the string mapping in EnumMapping. A null array
 * yields an empty list rather than null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MelraZo.Services.Deals.Common
{
    public static class JArrayExtensions
    {
        public static List<T> ToList<T>(this JArray jarray, Func<JToken, T> itemConverter)
        {
            // The converter is checked first, so a null converter throws even when the array is
            // null.
            if (itemConverter == null)
            {
                throw new ArgumentNullException("itemConverter");
            }

            List<T> list = new List<T>();
            if (jarray == null)
            {
                return list;
            }

            foreach (JToken token in jarray)
            {
                var i = itemConverter(token);
                list.Add(i);
            }
            return list;
        }

        public static List<T> ToList<T>(this JArray jarray)
        {
            List<T> list = new List<T>();
            if (jarray == null)
            {
                return list;
            }

            foreach (JToken token in jarray)
            {
                list.Add(token.Value<T>());
            }
            return list;
        }

        public static List<T> ToEnums<T>(this JArray jarray)
        {
            List<T> list = new List<T>();
            if (jarray == null)
            {
                return list;
            }

            foreach (JToken token in jarray)
            {
                var s = token.Value<string>();
                // Strings with no mapping for T are dropped, so the result can be shorter than the
                // array.
                if (s.CanToEnum<T>())
                {
                    var i = s.ToEnum<T>(default(T));
                    list.Add(i);
                }
            }
            return list;
        }
    }
}
