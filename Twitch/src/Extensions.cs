/*
 * Reads a named entry from a private storage object, yielding null instead of an exception when
 * the indexer throws.
 */
using XSplitServicesFrameworkLib;

namespace Twitch
{
    public static class Extensions
    {
        public static string TryGetProperty(this IXSplitServicesPrivateStorage param, string name)
        {
            string value = null;
            try
            {
                value = param[name];
            }
            catch { }
            return value;
        }
    }
}
