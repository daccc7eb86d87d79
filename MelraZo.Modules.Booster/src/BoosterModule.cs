/*
 * Plugs the booster feature into the Prism/MEF module lifecycle and turns boost and tweak
 * task-state events into user-facing messages. The constructor counts how many processes, services
 * and other items report NeedBoost. Initialize subscribes UI-thread handlers to both state events.
 * The boost handler notifies while a boost runs or restores, opens the exit window and publishes
 * the stored figures on completion, and recounts on Ready. Release restores a completed boost and
 * then removes both subscriptions, pairing with Initialize.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System;
using System.ComponentModel.Composition;
using MelraZo.Common.Modularity;
using Microsoft.Practices.Prism.Modularity;
using MelraZo.Interfaces.Booster;
using System.Threading.Tasks;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Booster.Event;
using System.Windows;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.Toolkit.Language;
using Ixtelin.Toolkit.Controls;
using MelraZo.Modules.Booster.Controls;

namespace MelraZo.Modules.Booster
{
    /// <summary>
    /// MEF exports the module under its own type, and the container supplies the boost service to
    /// the importing constructor.
    /// </summary>
    [ModuleExport(typeof(BoosterModule))]
    public class BoosterModule : IMelraZoModule
    {
        /// <summary>
        /// Shared by the counting routine, the Completed handler, the exit window it creates and
        /// Release.
        /// </summary>
        private IBoostService boostService;
        /// <summary>
        /// Published as ReleaseRam with each completed boost; this class only reads it and never
        /// assigns it.
        /// </summary>
        public static int lastReleaseRam = 0;
        /// <summary>
        /// Static total of items with NeedBoost set, rebuilt by IniBoostFigures and published as
        /// ReleaseItemsCount.
        /// </summary>
        public static int lastItemsCount = 0;
        /// <summary>
        /// Starts true so no tweak tip shows until a tweak has reached Processing once; Processing
        /// arms it and the next Completed shows the tip and disarms it.
        /// </summary>
        private bool hasShownTweakTip = true;
        [ImportingConstructor]
        public BoosterModule(IBoostService service)
        {
            boostService = service;
            if (service != null)
            {
                // IniBoostFigures is async void, so the constructor returns before counting
                // finishes, and a boost completing early would publish a partial total.
                IniBoostFigures();
            }
            LogService.Info("");
        }
        /// <summary>
        /// Both subscriptions are made here rather than in the constructor, so Release must follow
        /// Initialize for the unsubscribes to match.
        /// </summary>
        public void Initialize()
        {
            SubscribeBoostTaskStateChangedEvent();
            SubscribeTweakTaskStateChangedEvent();
        }
        public void InitializeBeforeLogin()
        {

        }
        /// <summary>
        /// Completes at once; the module has no asynchronous setup.
        /// </summary>
        public System.Threading.Tasks.Task InitializeEx()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Both pre-checks return null without looking at canConfirm.
        /// </summary>
        public string PreRelease(bool canConfirm)
        {
            return null;
        }
        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }

        public async Task Release()
        {
            // Only a boost left in the Completed state is restored on shutdown, and the
            // unsubscribes wait until that restore completes.
            if (boostService != null && boostService.GetState() == TaskStates.Completed)
            {
                await boostService.StartRestore();
            }
            //unsubscribe events
            UnSubscribeBoostTaskStateChangedEvent();
            UnSubscribeTweakTaskStateChangedEvent();
        }

        public Task UserLoggedOut()
        {
            return Task.FromResult<object>(null);
        }
        public Task UserLoggedIn()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Each of the four sources is queried in its own try block, so a failing query is logged
        /// and the others still add to the total; for example 3 flagged processes, a throwing
        /// service query, 2 non-Windows services and 1 other item give 6.
        /// </summary>
        private async void IniBoostFigures()
        {
            // Reset first so a re-count after Ready replaces the total instead of adding to
            // it.
            lastItemsCount = 0;
            try
            {
                var pros = await boostService.GetProcesses();
                foreach (var p in pros)
                {
                    if (p.NeedBoost)
                    {
                        lastItemsCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error("GetProcesses" + ex.Message + ex.StackTrace);
            }
            try
            {
                var sers = await boostService.GetServices();
                foreach (var s in sers)
                {
                    if (s.NeedBoost)
                    {
                        lastItemsCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error("GetServices" + ex.Message + ex.StackTrace);
            }
            try
            {

                var non = await boostService.GetNonWindowsServices();
                foreach (var n in non)
                {
                    if (n.NeedBoost)
                    {
                        lastItemsCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error("GetNonWindowsServices" + ex.Message + ex.StackTrace);
            }
            try
            {
                var others = await boostService.GetOtherBoostItems();
                foreach (var n in others)
                {
                    if (n.NeedBoost)
                    {
                        lastItemsCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error("GetOtherBoostItems" + ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// 订阅boost任务状态改变事件
        /// </summary>
        private void SubscribeBoostTaskStateChangedEvent()
        {
            // ThreadOption.UIThread delivers the state on the UI thread, which the handler needs
            // because it reads MainWindow and opens windows.
            EventService.GetEvent<BoostTaskStateChangedEvent>().Subscribe(OnBoostTaskStateChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }
        /// <summary>
        /// 退订boost任务状态改变事件
        /// </summary>
        private void UnSubscribeBoostTaskStateChangedEvent()
        {
            EventService.GetEvent<BoostTaskStateChangedEvent>().Unsubscribe(OnBoostTaskStateChanged);
        }

        /// <summary>
        /// 处理boost任务状态改变事件
        /// </summary>
        /// <param name="e">boost任务的状态</param>
        private async void OnBoostTaskStateChanged(TaskStates e)
        {
            // Processing and Restoring get the same notification; a tray-style message when the main
            // window is hidden or minimised, otherwise an inline dialog.
            if (e == TaskStates.Processing || e == TaskStates.Restoring)
            {
                //若Cortex窗口最小化
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized || !Application.Current.MainWindow.IsVisible)
                {
                    // The message cannot be clicked, has no close button and does not close
                    // itself.
                    SystemNotificationService
                        .Show<SystemNotification>(
                                "Booster_BoostSystemMessage",
                                new SystemNotification { IsClickEnabled = false, IsShowCloseButton = false, IsAutoClose = false });
                }
                else if (NavigationService.CurrentPagePath != null && !string.Equals(NavigationService.CurrentPagePath.PageName, "Booster_Boost"))
                {
                    // The inline popup appears only on a page other than Booster_Boost; when
                    // CurrentPagePath is null nothing is shown.
                    DialogService.ShowInline<Notification>("Booster_BoostPopUp", HorizontalAlignment.Center, VerticalAlignment.Center, InlineDialogStyles.Large, new Notification(), null);
                }
            }

            //若是Booster.Boost完成，并且退出游戏桌面功能打开，则显示退出游戏桌面的按钮
            if (e == TaskStates.Completed)
            {
                // The setting is awaited before publishing, so the exit window opens before the
                // completion event goes out.
                var enabled = await boostService.GetGameDesktopEnabled();
                if (enabled)
                {
                    ExitGameDesktopWindow window = new ExitGameDesktopWindow(boostService);
                    // ShowActivated false keeps the new window from taking focus.
                    window.ShowActivated = false;
                    window.Show();
                }
                try
                {
                    // An exception from the event lookup or from publishing is only logged, so it
                    // does not escape this async void handler.
                    var boostEvent = EventService.GetEvent<BoosterBoostCompletedEvent>();
                    if (boostEvent != null)
                    {
                        boostEvent.Publish(new BoostCompletedData
                        {
                            ReleaseItemsCount = lastItemsCount,
                            ReleaseRam = lastReleaseRam
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("record boost data failed: " + ex.Message + ex.StackTrace);
                }
            }
            //刷新booster boost item列表
            if (e == TaskStates.Ready)
            {
                // A return to Ready recounts the items so the next completed figures match
                // the current system.
                IniBoostFigures();
            }
        }

        #region tweak

        private void SubscribeTweakTaskStateChangedEvent()
        {
            // Uses the same UI-thread delivery as the boost subscription, so the flag is only
            // touched on that thread.
            EventService.GetEvent<TweakTaskStateChangedEvent>().Subscribe(OnTweakTaskStateChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }
        private void UnSubscribeTweakTaskStateChangedEvent()
        {
            EventService.GetEvent<TweakTaskStateChangedEvent>().Unsubscribe(OnTweakTaskStateChanged);
        }

        private void OnTweakTaskStateChanged(TaskStates e)
        {
            // Shows the success box once per tweak run, after Processing has armed the flag.
            if (e == TaskStates.Completed && !hasShownTweakTip)
            {
                hasShownTweakTip = true;

                // 弹出优化成功弹框
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Notification noti = new Notification()
                    {
                        Title = LanguageService.GetText("Booster_Tweak_Optimized", TextCases.Upper),
                        Content = LanguageService.GetText("Booster_Tweak_OptimizeSucceed")
                    };
                    MelraZoMessageBox.Show(noti);
                }));
            }

            if (e == TaskStates.Processing)
            {
                hasShownTweakTip = false;
            }
        }

        #endregion tweak
    }
}
