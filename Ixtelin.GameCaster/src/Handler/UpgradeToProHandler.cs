/*
 * Serves UpgradeToPro by calling the FPSService singleton's ShowUpgradeToPro on the calling thread
 * and logging any exception through PrintLog. A private helper instead marshals the same call onto
 * the WPF dispatcher and reactivates the main window across two one-second delays.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using System.Net.Http;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class UpgradeToProHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "UpgradeToPro";
            }
        }

        /// <summary>
        /// Opens the upgrade prompt. Failures are only logged, and the caller always gets null.
        /// </summary>
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult ret = null;
            try
            {
                SingletonBase<FPSService>.Instance.ShowUpgradeToPro();
            }
            catch(Exception ex)
            {
                // The exception is logged with its text and not rethrown, so the returned task
                // does not fault.
                SingletonBase<FPSService>.Instance.PrintLog(String.Format("UpgradeToPro Ex: {0}", ex), true);
            }
            return ret;
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the UI thread runs each action, so the prompt is shown
        /// and the window activated before the first delay starts. Activation then repeats after
        /// about one second and again after about two.
        /// </summary>
        private async Task UpgradeToPro()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(()=> {
                SingletonBase<FPSService>.Instance.ShowUpgradeToPro();
                System.Windows.Application.Current.MainWindow.Activate();
            });
            await Task.Delay(1000);
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                System.Windows.Application.Current.MainWindow.Activate();
            });
            await Task.Delay(1000);
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                System.Windows.Application.Current.MainWindow.Activate();
            });
        }

        #endregion
    }
}
