/*
 * Puts the raw request string on the Windows clipboard and reports whether that worked.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetClipboardHandler : BaseHandler
    {
        public override string Command { get { return "SetClipboard"; } }

        protected override Models.HandleResult DoExecute(int pid, string json)
        {
            bool isEx = false;
            // The WPF clipboard needs an STA thread, so the call runs on the application's
            // dispatcher thread; Invoke waits for it, which is why isEx can be read right after.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Clipboard.SetText(json);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged as important and turned into a failed result instead
                    // of escaping.
                    isEx = true;
                    FPSService.Instance.PrintLog(string.Format("SetClipboard Ex:{0}", ex), isImportant: true);
                }
            });

            if (isEx)
                return new Models.HandleResult(false, null);

            return new Models.HandleResult(true, null);
        }
    }
}
