/*
 * Receives dialog requests as JSON strings, parses each one, and forwards the extracted values to
 * a dialog. If parsing throws, the method logs the raw args with the exception and returns without
 * acting. ShowSettings calls DialogService on the application's UI dispatcher. The other methods
 * use the IJsDialog passed to the constructor.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelraZo.Interfaces.Deals;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Common.Logging;
using System.Windows;


namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsDialog : IJsWebDialog
    {
        //
        // public method
        // 

        public void ShowSettings(string args)
        {
            //
            // parse args
            // 

            string defaultPage;
            // Any exception here is logged with the raw args, and the settings dialog is not
            // opened.
            try
            {
                dynamic json = JObject.Parse(args);
                defaultPage = (string)json.defaultPage;
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            var dispatcher = System.Windows.Application.Current.Dispatcher;
            // CheckAccess is true on the UI thread, so the dialog opens at once. From any other
            // thread, BeginInvoke queues the call and returns without waiting for it.
            if (dispatcher.CheckAccess())
                DialogService.ShowSettings(defaultPage);
            else
                dispatcher.BeginInvoke(new Action(() => DialogService.ShowSettings(defaultPage)));
        }

        public void Show(string args)
        {
            //
            // parse args
            // 

            string title, url;
            bool inline = false;
            // Style keeps its default unless the JSON style equals "none" ignoring case: "NONE"
            // gives None, while "modal" or a missing style leaves the default.
            InlineDialogStyles style = default(InlineDialogStyles);
            Size contentSize = new Size();
            try
            {
                var jObject = JObject.Parse(args);
                dynamic json = JObject.Parse(args);
                // A missing title or url becomes an empty string, not null.
                title = (string)(json.title ?? string.Empty);
                url = (string)(json.url ?? string.Empty);
                contentSize.Width = jObject["width"].ToDouble();
                contentSize.Height = jObject["height"].ToDouble();
                inline = jObject["inline"].ToBool();

                string value = (string)(json.style ?? string.Empty);
                if (string.Equals("none", value, StringComparison.InvariantCultureIgnoreCase))
                    style = InlineDialogStyles.None;

            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            // This is reached only when every field parsed; a failure returns before any dialog is
            // shown.
            _dialog.ShowDialog(title, url, contentSize, inline, style);
        }


        /// <summary>
        /// SetResult and Close pass the string to the dialog without parsing it.
        /// </summary>
        public void SetResult(string result)
        {
            _dialog.SetResult(result);
        }

        public void Close(string result)
        {
            _dialog.CloseDialog(result);
        }

        public void SetSize(string args)
        {
            //
            // parse args
            // 

            Size size = new Size();
            // Both width and height must convert; if either fails, the error is logged and the
            // dialog is not resized.
            try
            {
                var json = JObject.Parse(args);
                size.Width = json["width"].ToDouble();
                size.Height = json["height"].ToDouble();
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            _dialog.SetSize(size);
        }



        //
        // constructor
        //

        public JsDialog(IJsDialog jsDialog)
        {
            _dialog = jsDialog;
        }


        //
        // private field
        // 

        private IJsDialog _dialog;
    }
}
