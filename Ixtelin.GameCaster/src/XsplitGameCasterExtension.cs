/*
 * Extension helpers that read values without throwing when an entry is absent: an XSplit services
 * query property, a dictionary entry, and the name/value pairs of a URI's query string.
 * AzubuWrapper.GetAccountInfoAsync uses TryGetProperty to read the fields of a GetStreamInfo
 * response.
 */
namespace Ixtelin.GameCaster
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using XSplitServicesFrameworkLib;

    internal static class XsplitGameCasterExtension
    {
        /// <summary>
        /// Only a COMException from the indexer is swallowed and turned into null, and any other
        /// exception still propagates.
        /// </summary>
        public static string TryGetProperty(this XSplitServicesQuery query, string property)
        {
            string result = null;
            try
            {
                result = query[property];
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            return result;
        }

        public static string Try_GetProperty(this Dictionary<string, string> item, string property)
        {
            if (!item.ContainsKey(property))
            {
                return null;
            }
            return item[property];
        }

        public static NameValueCollection GetQueryString(this System.Uri uri)
        {
            string query = uri.Query;
            // Every '?' is removed, not only the leading one.
            query = query.Replace("?", "");

            // Names match case-insensitively, and a repeated name keeps only its last value
            // because the indexer replaces it.
            var result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(query))
            {
                int l = query.Length;
                for (int i = 0; i < l; i++)
                {
                    int si = i;
                    int ti = -1;

                    // The inner loop advances i to the next '&' or to the end, and the outer
                    // loop's i++ then steps over that '&'.
                    for (; i < l; i++)
                    {
                        char ch = query[i];
                        if (ch == '=')
                        {
                            // Only the first '=' splits a pair, so "a=b=c" gives name a and value
                            // "b=c".
                            if (ti < 0)
                            {
                                ti = i;
                            }
                        }
                        else if (ch == '&')
                        {
                            break;
                        }
                    }

                    // extract the name / value pair
                    string name = null, value = null;
                    if (ti >= 0)
                    {
                        name = query.Substring(si, ti - si);
                        value = query.Substring(ti + 1, i - ti - 1);
                    }
                    else
                    {
                        // A pair without '=' keeps a null value, as with "flag".
                        name = query.Substring(si, i - si);
                    }

                    // add name / value pair to the collection
                    result[name] = value;

                    // trailing '&'
                    if (i == l - 1 && query[i] == '&')
                    {
                        result[name] = string.Empty;
                    }
                }
            }

            return result;
        }
    }
}
