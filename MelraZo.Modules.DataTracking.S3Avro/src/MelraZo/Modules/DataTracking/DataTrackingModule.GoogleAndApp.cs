/*
 * Reports application and feature events to two analytics sinks. The first region sends rewards,
 * deals, screenshot, recording and streaming events to the Google Analytics hit tracker singleton.
 * Those hits are skipped entirely when _isDebugMode is set. An unsuccessful result is logged with
 * its payload and exception, and a thrown exception is logged rather than passed on. The second
 * region drives the S3Avro service: InitializeS3Avro gives it a user identity, each sender looks
 * up a detect module by interface, records one action on it and asks it to write its data to file,
 * and ReleaseS3Avro tears it down.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.GoogleAnalytics;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.DataTracking.S3Avro;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;

namespace MelraZo.Modules.DataTracking
{
    public partial class DataTrackingModule : IMelraZoModule
    {
        #region SendTrackingDataToGoogle

        /// <summary>
        /// Every sender here except SendExitToS3Avro is async void, so callers cannot await it or
        /// observe its failures. Both a failed result and a thrown exception end up only in the
        /// error log. ClaimTriggerToGATrigger converts the claim trigger to the tracker's trigger
        /// type before the hit is sent.
        /// </summary>
        private async void SendOnPaidGameClaimStartToGoogle(string gameName, ClaimTriggers claimTrigger)
        {
            // In debug mode no hit leaves the process. Every Google sender in this region starts
            // with this same guard.
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendRewardsClaimPaidGameStart(gameName, ClaimTriggerToGATrigger(claimTrigger));
                if (!result.Success)
                {
                    // The tracker reports a rejected hit through the result rather than by
                    // throwing, so this branch is where such failures get recorded. The payload is
                    // logged next to the exception so the hit can be inspected afterwards.
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                // The catch keeps exceptions from escaping an async void method. Otherwise they
                // would be raised on the synchronization context instead of reaching any caller.
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// This is the success counterpart of the claim-start hit, with the same trigger mapping,
        /// debug guard and error handling.
        /// </summary>
        private async void SendOnPaidGameClaimSuccessToGoogle(string gameName, ClaimTriggers claimTrigger)
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendRewardsClaimPaidGameSuccess(gameName, ClaimTriggerToGATrigger(claimTrigger));
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Sends how long a paid-game claim took, as whole milliseconds.
        /// </summary>
        private async void SendOnPaidGameClaimPerformanceToGoogle(string gameName, TimeSpan time)
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                // The cast truncates toward zero, so a claim lasting 1234.9 ms is sent as 1234.
                var result = await CortexGAHitsTracker.Instance.SendRewardsClaimPaidGamePerformance(gameName, (Int64)time.TotalMilliseconds);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// The description text goes to the tracker unchanged. The deals sender below follows the
        /// same shape.
        /// </summary>
        private async void SendOnRewardsFailedToLoadToGoogle(string description)
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendRewardsFailedToLoad(description);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// This works like the rewards failure hit, but reports that deals failed to load.
        /// </summary>
        private async void SendOnDealsFailedToLoadToGoogle(string description)
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendDealsFailedToLoad(description);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// The hit carries no parameters; only the enable action itself is reported. Disabling
        /// below is its mirror.
        /// </summary>
        private async void SendEnableGamecasterToGoogle()
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendEnableGamecasterHitAsync();
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private async void SendDisableGamecasterToGoogle()
        {
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendDisableGamecasterHitAsync();
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// The screenshot hit carries the game name and the start-type trigger, so it shares its
        /// trigger mapping with recording start and stream start.
        /// </summary>
        private async void SendTakeScreenshotToGoogle(GamecasterOperationInfo e)
        {
            if (_isDebugMode)
            {
                return;
            }

            // A null game name becomes empty, and the name is lower-cased with invariant culture,
            // so "MyGame" and "mygame" report as the same value.
            string gameName = (e.GameName ?? String.Empty).ToLowerInvariant();
            MelraZo.GoogleAnalytics.GamecasterStartTriggerType? triggerType;

            // Only Hotkey keeps its own value. InGame and every other trigger, including GameExit
            // and Unexplained, are reported as InGameOverlay. The result type is nullable, but
            // every branch assigns a value, so null is never sent from here.
            switch (e.Trigger)
            {
                case GamecasterEventTrigger.Hotkey:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.Hotkey;
                        break;
                    }
                case GamecasterEventTrigger.InGame:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
                default:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendScreenshotTakenHitAsync(gameName, triggerType);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Recording start uses the same name normalisation and start-trigger mapping as the
        /// screenshot hit.
        /// </summary>
        private async void SendRecordStartToGoogle(GamecasterOperationInfo e)
        {
            if (_isDebugMode)
            {
                return;
            }

            string gameName = (e.GameName ?? String.Empty).ToLowerInvariant();
            MelraZo.GoogleAnalytics.GamecasterStartTriggerType? triggerType;

            switch (e.Trigger)
            {
                case GamecasterEventTrigger.Hotkey:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.Hotkey;
                        break;
                    }
                case GamecasterEventTrigger.InGame:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
                default:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendRecordStartHitAsync(gameName, triggerType);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Recording end uses the end-trigger enum, which has values for GameExit and Unexplained
        /// that the start enum lacks. It also sends the recorded duration.
        /// </summary>
        private async void SendRecordEndToGoogle(GamecasterOperationInfo e)
        {
            if (_isDebugMode)
            {
                return;
            }

            string gameName = (e.GameName ?? String.Empty).ToLowerInvariant();
            GamecasterEndTriggerType? triggerType;

            // Hotkey, InGame, GameExit and Unexplained each map to their own end-trigger value.
            // Any other trigger falls back to InGameOverlay.
            switch (e.Trigger)
            {
                case GamecasterEventTrigger.Hotkey:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.Hotkey;
                        break;
                    }
                case GamecasterEventTrigger.InGame:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.InGameOverlay;
                        break;
                    }
                case GamecasterEventTrigger.GameExit:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.GameExit;
                        break;
                    }
                case GamecasterEventTrigger.Unexplained:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.Unexplained;
                        break;
                    }
                default:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.InGameOverlay;
                        break;
                    }
            }

            try
            {
                // The duration is cut to whole seconds, so a recording lasting 95.8 s is sent as
                // 95.
                var result = await CortexGAHitsTracker.Instance.SendRecordEndHitAsync(
                    gameName,
                    (Int64)Math.Truncate(e.Time.TotalSeconds),
                    triggerType);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Stream start adds the streaming platform to the game name and start trigger. Its trigger
        /// mapping is the same as for screenshots and recording start.
        /// </summary>
        private async void SendStreamStartToGoogle(GamecasterOperationInfo e)
        {
            if (_isDebugMode)
            {
                return;
            }

            string gameName = (e.GameName ?? String.Empty).ToLowerInvariant();
            // The platform gets the same null-to-empty and invariant lower-casing as the game
            // name, so platform values differing only in case count as one.
            string platform = (e.StreamPlatform ?? String.Empty).ToLowerInvariant();
            MelraZo.GoogleAnalytics.GamecasterStartTriggerType? triggerType;

            switch (e.Trigger)
            {
                case GamecasterEventTrigger.Hotkey:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.Hotkey;
                        break;
                    }
                case GamecasterEventTrigger.InGame:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
                default:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterStartTriggerType.InGameOverlay;
                        break;
                    }
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendStreamStartHitAsync(
                    platform,
                    gameName,
                    triggerType);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Stream end combines the platform, the game name, the whole-second duration and the
        /// end-trigger mapping used for recording end.
        /// </summary>
        private async void SendStreamEndToGoogle(GamecasterOperationInfo e)
        {
            if (_isDebugMode)
            {
                return;
            }

            string gameName = (e.GameName ?? String.Empty).ToLowerInvariant();
            string platform = (e.StreamPlatform ?? String.Empty).ToLowerInvariant();
            GamecasterEndTriggerType? triggerType;

            switch (e.Trigger)
            {
                case GamecasterEventTrigger.Hotkey:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.Hotkey;
                        break;
                    }
                case GamecasterEventTrigger.InGame:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.InGameOverlay;
                        break;
                    }
                case GamecasterEventTrigger.GameExit:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.GameExit;
                        break;
                    }
                case GamecasterEventTrigger.Unexplained:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.Unexplained;
                        break;
                    }
                default:
                    {
                        triggerType = MelraZo.GoogleAnalytics.GamecasterEndTriggerType.InGameOverlay;
                        break;
                    }
            }

            try
            {
                var result = await CortexGAHitsTracker.Instance.SendStreamEndHitAsync(
                    platform,
                    gameName,
                    (Int64)Math.Truncate(e.Time.TotalSeconds),
                    triggerType);
                if (!result.Success)
                {
                    LogService.Error(String.Format("Send Tracking Data to Google failed.\r\n{0}\r\n{1}", result.PayloadData, result.Exception));
                }
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        #endregion

        #region SendTrackingDataToS3Avro

        /// <summary>
        /// Gives the S3Avro service an identity, and never passes a null or blank ID or token to
        /// Initialize. A failure anywhere, including in GetCurrentUser, is logged and not thrown.
        /// </summary>
        private void InitializeS3Avro()
        {
            try
            {
                string userID = null, userToken = null;
                User user = _accountService.GetCurrentUser();
                // The placeholder strings keep two cases apart in the tracked data: no current
                // user at all, and a user whose ID or token is blank.
                if (user == null)
                {
                    userID = "GetCurrentUserFailed";
                    userToken = "GetCurrentUserFailed";
                }
                else
                {
                    userID = String.IsNullOrWhiteSpace(user.ID) ? "UserIDIsEmpty" : user.ID;
                    userToken = String.IsNullOrWhiteSpace(user.Token) ? "UserTokenIsEmpty" : user.Token;
                }
                _s3AvroService.Initialize(userID, userToken);

                // Only the ID is written to the log. The token is passed to the service but kept
                // out of the log text.
                LogService.Info(String.Format("Initialize S3Avro with {{ID:{0}}}", userID));
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Errors while releasing are logged and swallowed, so a failure here does not interrupt
        /// whatever called the release.
        /// </summary>
        private void ReleaseS3Avro()
        {
            try
            {
                _s3AvroService.Release();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Each S3Avro sender follows the same steps: get the detect module for its interface,
        /// record one action on it, then serialize. Any exception along the way is logged.
        /// </summary>
        private async void SendStartToS3Avro(bool isPro)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IApplicationLifecycleDetectModule>();
                // If the service returns no module of this type, nothing is recorded and nothing
                // is written.
                if (module == null)
                {
                    return;
                }

                module.Startup(isPro);
                // Serialization runs right after each recorded action, so every event is written
                // to file as it happens rather than batched.
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Unlike the other senders, this one returns a Task, so a caller can await the final
        /// serialization. Exceptions are still caught and logged here, so the task completes
        /// normally.
        /// </summary>
        private async Task SendExitToS3Avro(bool isExitFromSystray)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IApplicationLifecycleDetectModule>();
                if (module == null)
                {
                    return;
                }

                // The exit is recorded as coming either from the systray or from the main UI,
                // never both.
                if (isExitFromSystray)
                {
                    module.QuitViaSystray();
                }
                else
                {
                    module.QuitViaMainUI();
                }
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private async void SendShellOpenToS3Avro(ShellOpenTriggers openTrigger)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IWindowDetectModule>();
                if (module == null)
                {
                    return;
                }

                // Only an open from the systray is recorded as a systray show; every other open
                // trigger counts as an automatic show.
                if (openTrigger == ShellOpenTriggers.Systray)
                {
                    module.ShowViaSystray();
                }
                else
                {
                    module.ShowViaAuto();
                }
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private async void SendShellHideToS3Avro()
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IWindowDetectModule>();
                if (module == null)
                {
                    return;
                }

                // Every hide is recorded as automatic, because this sender takes no trigger to
                // tell sources apart.
                module.HideViaAuto();
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Maximized and Normal each record their own action on the window module. Minimized, or
        /// any other state, records nothing, but the module is still asked to serialize.
        /// </summary>
        private async void SendShellStateChangeToS3Avro(WindowState state)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IWindowDetectModule>();
                if (module == null)
                {
                    return;
                }

                if (state == WindowState.Maximized)
                {
                    module.MaximumViaMainUI();
                }
                else if (state == WindowState.Normal)
                {
                    module.NormalSizeViaMainUI();
                }
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// Hands the whole AppConfig to the basic-data module's Init, then writes the result to
        /// file like the other S3Avro senders.
        /// </summary>
        private async void SendFirstSettingsGeneralToS3Avro(AppConfig appconfig)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IBasicDataDetectModule>();
                if (module == null)
                {
                    return;
                }

                module.Init(appconfig);
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        #endregion
    }
}
