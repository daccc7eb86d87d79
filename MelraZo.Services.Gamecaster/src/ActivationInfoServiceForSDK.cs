/*
 * Adapts the account activation service to the SDK's activation interface. Activation data is
 * fetched and copied into an SDK ActivationData, occupy and release calls are passed on unchanged,
 * and an upgrade prompt is shown on the WPF UI thread. The two events fire only when code in the
 * same assembly calls the internal Raise methods.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using System;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account;
using System.Windows;
using MelraZo.Toolkit.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Services.Gamecaster
{
    class ActivationInfoServiceForSDK : IActivationInfoService
    {
        private IActivationService _activationService;
        public ActivationInfoServiceForSDK(IActivationService activationService)
        {
            _activationService = activationService;
        }

        public event EventHandler OnProFunctionOcuppy;
        public event EventHandler OnProStatusChanged;
        /// <summary>
        /// Handlers always get an empty EventArgs; the argument e is not passed on.
        /// </summary>
        internal void RaiseOnProFunctionOcuppy(object e)
        {
            OnProFunctionOcuppy?.Invoke(this, new EventArgs());
        }

        internal void RaiseOnProStatusChanged(object e)
        {
            OnProStatusChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Copies the five listed fields one by one, so the SDK caller gets its own object rather
        /// than the account service's result.
        /// </summary>
        public async Task<ActivationData> GetActivationInfo()
        {
            var ret = await _activationService.GetActivationInfoAsync();
            return new ActivationData()
            {
                ActivePeriod = ret.ActivePeriod,
                ExpiredDate = ret.ExpiredDate,
                IsPro = ret.IsPro,
                IsProSuspended = ret.IsProSuspended,
                IsTemporaryState = ret.IsTemporaryState
            };
        }

        public Task OcuppyProFuncion()
        {
            return _activationService.OcuppyProFuncion();
        }

        public Task ReleaseProFunction()
        {
            return _activationService.ReleaseProFunction();
        }

        public Task ShowUpgradToPro()
        {
            // The returned task completes once the UI work is queued with BeginInvoke, not when
            // the dialog is shown or closed.
            return Task.Run(() => {
                DesktopHelper.ShowDesktop();
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    var mainWindow = Application.Current.MainWindow;
                    // A minimized window is restored first so Show and Activate bring it on
                    // screen.
                    if (mainWindow.WindowState == WindowState.Minimized)
                    {
                        mainWindow.WindowState = WindowState.Normal;
                    }
                    ShellData.SetOpenTrigger(mainWindow, MelraZo.Common.Common.ShellOpenTriggers.AppLaunchManual);
                    mainWindow.Show();
                    mainWindow.Activate();
                    var nt = new Notification { Title = $"{LanguageService.GetText("Gamecaster_CortexGamecasterEx")}{LanguageService.GetText("Gamecaster_GameCastPro")}" };
                    DialogService.Show("Gamecaster_BuyPro", WindowStartupLocation.CenterOwner, nt);
                }));
            });
           
        }
    }
}
