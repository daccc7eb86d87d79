// Stands in for Prism 5 Microsoft.Practices.Prism.UriParsingHelper (in the Composition assembly); written from its callers.
using System;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism
{
    /// <summary>Splits navigation URIs (absolute or relative) into path and query.</summary>
    public static class UriParsingHelper
    {
        private static readonly Uri Base = new Uri("http://localhost", UriKind.Absolute);

        public static string GetQuery(Uri uri)
        {
            string text = EnsureAbsolute(uri).Query;
            return text.StartsWith("?", StringComparison.Ordinal) ? text.Substring(1) : text;
        }

        public static string GetAbsolutePath(Uri uri)
        {
            return Uri.UnescapeDataString(EnsureAbsolute(uri).AbsolutePath);
        }

        public static NavigationParameters ParseQuery(Uri uri)
        {
            return new NavigationParameters(GetQuery(uri));
        }

        public static Uri EnsureAbsolute(Uri uri)
        {
            // A null uri throws ArgumentNullException here; Prism 5 reads IsAbsoluteUri first, so
            // null gives NullReferenceException.
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            if (uri.IsAbsoluteUri)
            {
                return uri;
            }
            string text = uri.OriginalString;
            return new Uri(Base, text.StartsWith("/", StringComparison.Ordinal) ? text : "/" + text);
        }
    }
}
