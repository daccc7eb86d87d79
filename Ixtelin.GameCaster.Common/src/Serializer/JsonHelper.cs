using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.Serializer
{
    /// <summary>
    /// JSON text for configs and messages; Newtonsoft.Json does the work. JsonDeserialize&lt;dynamic&gt;
    /// gives a JObject/JValue, so callers can read members and cast them.
    /// </summary>
    public static class JsonHelper
    {
        public static string JsonSerialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static Task<string> JsonSerializeAsync(object obj)
        {
            return Task.Run(() => JsonSerialize(obj));
        }

        public static Task<T> JsonDeserializeAsync<T>(string json)
        {
            return Task.Run(() => JsonDeserialize<T>(json));
        }

        /// <summary>
        /// Compares the public instance properties of two objects one by one with Equals,
        /// skipping the names in ignore. Two nulls are equal, one null is not.
        /// </summary>
        public static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
        {
            if (self != null && to != null)
            {
                Type type = typeof(T);
                List<string> ignoreList = new List<string>(ignore ?? new string[0]);
                foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (ignoreList.Contains(pi.Name) || pi.GetIndexParameters().Length > 0 || !pi.CanRead)
                    {
                        continue;
                    }

                    object selfValue = pi.GetValue(self, null);
                    object toValue = pi.GetValue(to, null);
                    if (selfValue != toValue && (selfValue == null || !selfValue.Equals(toValue)))
                    {
                        return false;
                    }
                }
                return true;
            }
            return ReferenceEquals(self, to);
        }
    }
}
