/*
 * Base exception for deals HTTP calls. Its Message is a one-line request summary built once in the
 * constructor: the URL, the body when it is StringContent, and every request header with
 * Authorization masked as ***. Subclasses override Message and append this summary through
 * base.Message.
 */
using System;
using System.Net.Http;
using System.Text;

namespace MelraZo.Interfaces.Deals
{
    public class DealsNetException : Exception
    {
        private string _message;

        /// <summary>
        /// Exception gets a null message because Message is overridden. A null request yields a
        /// fixed text with no URL or headers.
        /// </summary>
        public DealsNetException(Exception innerEx, HttpRequestMessage request)
            : base(null, innerEx)
        {
            if (request == null)
            {
                _message = "request is null.";
                return;
            }
            StringBuilder strBld = new StringBuilder();
            // OriginalString keeps the URI as it was given rather than in escaped form; a missing
            // URI leaves "URL:" followed by nothing.
            string url = request.RequestUri != null ? request.RequestUri.OriginalString : string.Empty;
            strBld.Append("URL:");
            strBld.Append(url);

            if (request.Content is StringContent)
            {
                // Blocks on the body read; it runs inside the constructor.
                // A body that was already disposed after sending is left out.
                try
                {
                    var content = request.Content.ReadAsStringAsync().Result;
                    strBld.Append(" BODY:");
                    strBld.Append(content);
                }
                catch (ObjectDisposedException)
                {
                }
            }
            strBld.Append(" HEADER:");
            if (request.Headers != null)
            {
                foreach (var header in request.Headers)
                {
                    strBld.Append(" ");
                    strBld.Append(header.Key);
                    strBld.Append("=");
                    // The match ignores case, so any casing of the header name is masked. Other
                    // headers with several values are joined with commas, e.g. two Accept values a
                    // and b become Accept=a,b.
                    if (string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
                    {
                        strBld.Append("***");
                    }
                    else
                    {
                        strBld.Append(string.Join(",", header.Value));
                    }
                }
            }
            _message = strBld.ToString();
        }

        public DealsNetException(HttpRequestMessage request)
            : this(null, request)
        {
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
