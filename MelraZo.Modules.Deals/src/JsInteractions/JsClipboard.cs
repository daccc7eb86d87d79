/*
 * Copies text sent from page script to the system clipboard. Set parses a JSON argument, takes its
 * text field and writes it on the dispatcher captured at construction, logging any failure instead
 * of throwing.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using MelraZo.Common.Logging;
using MelraZo.Toolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsClipboard : IJsClipboard
    {
        private Dispatcher _dispatcher;

        public JsClipboard()
        {
            // Captures the dispatcher of the constructing thread, so the object must be created on
            // the UI thread that is to run the clipboard work.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Because this is async void, a parse error rethrown inside the delegate or a clipboard
        /// failure surfaces at the await and ends in the log below.
        /// </summary>
        public async void Set(string args)
        {
            try
            {
                await _dispatcher.InvokeAsync((Action)(
                    () =>
                    {
                        string text = null;
                        try
                        {
                            dynamic result = JObject.Parse(args);
                            text = result.text;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("args format error, args={0}", args), ex);
                        }

                        // A missing text field yields null, which leaves the clipboard unchanged.
                        if(text != null)
                        {
                            Clipboard.SetText(text);
                        }
                    }
                    ));
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }
    }
}
