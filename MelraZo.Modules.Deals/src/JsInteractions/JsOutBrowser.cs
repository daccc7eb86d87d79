/*
 * Opens a URL from a script JSON payload in the system's default handler, but only when the value
 * is an absolute http or https URI; parse and start errors are logged with the args.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Logging;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsOutBrowser : IJsOutBrowser
    {
        public void Open(string args)
        {
            try
            {
                string url;
                try
                {
                    dynamic pars = JObject.Parse(args);
                    url = pars.url;
                }
                catch (Exception exception)
                {
                    throw new Exception(string.Format("args format error, args={0}", args), exception);
                }

                // Null, empty or whitespace URLs are ignored without logging.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    string target = url.Trim();
                    Uri uri;
                    // The scheme check means values such as file paths or other schemes never
                    // reach Process.Start.
                    if (Uri.TryCreate(target, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        // The trimmed value is started, not the original, so surrounding
                        // whitespace in the payload is harmless.
                        Process.Start(target);
                    }
                }
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Open url failed.\r\nargs={0}\r\n{1}", args, exception));
            }
            
        }
    }
}
