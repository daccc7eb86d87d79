/*
 * Joins URL segments with exactly one slash between each pair, and rejects any null or empty
 * segment.
 */
using System;
using System.Linq;
using System.Text;

namespace RestrictionsChannel.Commons
{
    public static class UrlHelper
    {
        public static string Combine(params string[] paths)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string path in paths) {
                if (string.IsNullOrEmpty(path))
                    throw new InvalidOperationException("Some path is empty or null.");

                if (sb.Length > 0 && !(sb[sb.Length - 1] == '/')) {
                    sb.Append('/');
                }

                if (path[0] == '/') {
                    sb.Append(path, 1, path.Length - 1);
                } else {
                    sb.Append(path);
                }
            }
            return sb.ToString();
        }
    }
}
