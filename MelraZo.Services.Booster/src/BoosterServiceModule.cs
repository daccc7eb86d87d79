/*
 * Connects the booster service's events to the boost flag of IIxtelinCenterService, and lets a
 * system tray request start a boost or a restore. InitializeEx subscribes three event handlers and
 * then, on a thread-pool task, pushes the current boost state if the center service is already
 * initialized. If it is not yet initialized, the push waits for its initialized event instead.
 * Each later state change goes through SetSystrayBoostStatus, which sets the flag to true or
 * false. Release unsubscribes all four handlers, including the one that may never have been added.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace MelraZo.Services.Booster
{
    [ModuleExport(typeof(BoosterServiceModule))]
    public class BoosterServiceModule : IMelraZoModule
    {
        /// <summary>
        /// MEF must resolve the defrag, tweak and boost services before it can build this module,
        /// even though the constructor does not keep them.
        /// </summary>
        [ImportingConstructor]
        public BoosterServiceModule(IDefragService defrageService,ITweakService tweakService,IBoostService boostService)
        {
            LogService.Info("");
        }
        public void Initialize()
        {
        }
        public void InitializeBeforeLogin()
        {
        }

        public Task InitializeEx()
        {
            // State changes and crash reports are handled on a background thread, while tray
            // requests arrive on the UI thread.
            EventService.GetEvent<BoostTaskStateChangedEvent>().Subscribe(OnBoostTaskStateChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.BackgroundThread);
            EventService.GetEvent<SystrayBoostEvent>().Subscribe(OnSystrayBoost, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
            EventService.GetEvent<BoostNativeDllCrashedEvent>().Subscribe(OnBoostNativeDllCrashed, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.BackgroundThread);
            // The returned task completes once the state has been pushed or the subscription is in
            // place, not when the center service finishes initializing.
            return Task.Run(() =>
          {
              if (Common.Common.IocService.GetInstance<IIxtelinCenterService>().IsInitialized)
              {
                  TaskStates states= Common.Common.IocService.GetInstance<IBoostService>().GetState();
                  SetSystrayBoostStatus(states);
              }
              else
              {
                  EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Subscribe(OnIxtelinCenterServiceInitialized, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.BackgroundThread);
              }
          });
        }
        public static WindowState MainWinState = WindowState.Normal;
        public static bool IsMainWinVisible = true;

        public String PreRelease(bool canConfirm)
        {
            return null;
        }
        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }
        public Task Release()
        {
            EventService.GetEvent<BoostTaskStateChangedEvent>().Unsubscribe(OnBoostTaskStateChanged);
            EventService.GetEvent<SystrayBoostEvent>().Unsubscribe(OnSystrayBoost);
            EventService.GetEvent<BoostNativeDllCrashedEvent>().Unsubscribe(OnBoostNativeDllCrashed);
            EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Unsubscribe(OnIxtelinCenterServiceInitialized);
            return Task.FromResult((object)null);
        }
        public Task UserLoggedOut()
        {
            return Task.FromResult((object)null);
        }
        public Task UserLoggedIn()
        {
            return Task.FromResult((object)null);
        }

        private void OnIxtelinCenterServiceInitialized(object e)
        {
            // The handler unsubscribes itself first, so the deferred push runs once per
            // subscription.
            EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Unsubscribe(OnIxtelinCenterServiceInitialized);
            TaskStates states = Common.Common.IocService.GetInstance<IBoostService>().GetState();
            SetSystrayBoostStatus(states);
        }

        /// <summary>
        /// Only two states act here: Ready starts a boost and Completed starts a restore.
        /// Processing, Restoring and any other state leave the request ignored.
        /// </summary>
        private void OnSystrayBoost(object e)
        {
            var boostService = Common.Common.IocService.GetInstance<IBoostService>();
            var states = boostService.GetState();
            if (states == TaskStates.Ready)
            {
                // Publishing the start event is guarded separately, so a failing subscriber is
                // only logged and the boost still starts.
                try
                {
                    EventService.GetEvent<BoosterStartBoostEvent>()?.Publish(new BoostStartData()
                    {
                        Trigger =  BoostActionTriggerSources.SystemTray
                    });
                }
                catch (Exception ex)
                {
                    LogService.Error("record boost Start error:" + ex.Message + ex.StackTrace);
                }
                boostService.StartBoost();
            } 
            else if (states == TaskStates.Completed)  //If Boost Status is complete 
            {
                try
                {
                    // Same pattern as the boost branch: a failed publish does not stop
                    // StartRestore.
                    EventService.GetEvent<BoosterStartRestoreEvent>()?.Publish(BoostActionTriggerSources.SystemTray);
                }
                catch (Exception ex)
                {
                    LogService.Error("record retore Start error:" + ex.Message + ex.StackTrace);
                }
                boostService.StartRestore();
            }
        }

        /// <summary>
        /// A native booster dll (Boost, Tweaks, Defrag, Diagnose) crashed and saved a minidump:
        /// it is logged and sent through the crash reporter.
        /// </summary>
        private void OnBoostNativeDllCrashed(string minidumpFilePath)
        {
            string message = "Booster native dll crashed, minidump: " + minidumpFilePath;
            LogService.Error(message);
            // The report is sent with false as the second argument, unlike SetSystrayBoostStatus,
            // which works out that value from the exception.
            CrashReporter.Default.SendReport(new Exception(message), false);
        }

        private void OnBoostTaskStateChanged(TaskStates status)
        {
            SetSystrayBoostStatus(status);
        }
        /// <summary>
        /// This is async void, so callers cannot await it or see its exceptions; every failure from
        /// SetBoostStatus is caught and reported here. It does nothing while the center service is
        /// not initialized, so states arriving before then are dropped until the deferred push
        /// sends the current one.
        /// </summary>
        private async void SetSystrayBoostStatus(TaskStates status)
        {
            var ixtelinCenterService = Common.Common.IocService.GetInstance<IIxtelinCenterService>();
            if (!ixtelinCenterService.IsInitialized)
            {
                return;
            }
            try
            {
                switch (status)
                {
                    // The flag is true while a boost runs or has finished (Processing, Completed).
                    // It is false for Ready, Restoring and any unlisted state.
                    case TaskStates.Completed:
                    case TaskStates.Processing:
                        await ixtelinCenterService.SetBoostStatus(true);
                        break;
                    case TaskStates.Ready:
                    case TaskStates.Restoring:
                    default:
                        await ixtelinCenterService.SetBoostStatus(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("SetBoostStatus failed:status:{0}\r\n{1}", status, ex));
                // The check for an account SDK exception somewhere in the exception decides the
                // second argument passed to SendReport.
                var isAccountSDKException = AccountSDKException.IsContainsSDKException(ex);
                CrashReporter.Default.SendReport(ex, isAccountSDKException);
            }
        }

    }
}
