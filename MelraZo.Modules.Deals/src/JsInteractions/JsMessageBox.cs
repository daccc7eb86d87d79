/*
 * Shows message boxes that page script asks for. Show sets a title and content from JSON
 * arguments. Confirm also reads a callback name and, once the user closes the box, runs that
 * function in the browser with whether they confirmed. Bad JSON is wrapped with the raw text and
 * logged, so no error reaches the caller. Boxes are queued on the dispatcher captured at
 * construction, so the object must be built on the UI thread.
 */
using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Logging;
using MelraZo.Toolkit.Controls;
using MelraZo.Toolkit.Interactivity;
using System;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsMessageBox:IJsMessageBox
    {
        Dispatcher _dispatcher;

        /// <summary>
        /// Can be null, in which case confirm results are dropped without a log entry.
        /// </summary>
        CefBrowser _browser;

        public JsMessageBox(CefBrowser browser)
        {          
            _dispatcher = Dispatcher.CurrentDispatcher;
            _browser = browser;
        }

        public void Show(string args)
        {
            try
            {
                var notification = new Notification();
                try
                {
                    JObject.Parse(args);
                    dynamic obj = JObject.Parse(args);
                    // An absent key gives null, which ?? turns into an empty string.
                    notification.Title = obj.title ?? string.Empty;           
                    notification.Content = obj.content ?? string.Empty;
                }
                catch (Exception ex)
                {
                    // The raw args are kept in the message so the outer catch logs the bad input.
                    throw new Exception($"args format error, args={args}",ex);
                }
                // Queued, so Show returns before the box appears.
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    MelraZoMessageBox.Show(notification);
                }));
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }          
        }

        public void Confirm(string args)
        {
            try
            {
                var notification = new Confirmation();
                string callback;
                try
                {
                    JObject.Parse(args);
                    dynamic obj = JObject.Parse(args);
                    notification.Title = obj.title ?? string.Empty;
                    notification.Content = obj.content ?? string.Empty;
                    // An absent callback becomes empty, which names no function; the call is
                    // only logged.
                    callback = obj.callback ?? string.Empty;
                }
                catch (Exception ex)
                {
                    throw new Exception($"args format error, args={args}", ex);
                }
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    // This handler runs once the user closes the box.
                    MelraZoMessageBox.Show(notification, n =>
                    {
                        // Boolean ToString gives "True", lowered to the JSON literal; with
                        // callback "onDone" and a confirm, the browser runs onDone({
                        // "isConfirmed":true });
                        InvokeCallback(callback, $"{{ \"isConfirmed\":{n.Confirmed.ToString().ToLowerInvariant()} }}");
                    });
                }));
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        private void InvokeCallback(string callback, string parameters)
        {
            // The callback text is inserted as-is, so only a script function's name is run.
            if (!Regex.IsMatch(callback, JsAccountService.CallbackNamePattern))
            {
                LogService.Error($"callback is not a function name, callback={callback}");
                return;
            }
            var js = $"{callback}({parameters});";
            // Without a browser nothing is run.
            if (_browser != null)
            {
                try
                {
                    _browser.ExecuteJs(js);
                }
                catch(Exception e)
                {
                    // Script errors are logged and not passed back into the message box handler.
                    LogService.Error($@"Call browser js failed.
{e}");
                }
            }
        }
    }
}
