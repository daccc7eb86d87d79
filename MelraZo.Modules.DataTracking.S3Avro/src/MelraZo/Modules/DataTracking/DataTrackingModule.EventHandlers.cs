/*
 * Turns application events into tracking data: each handler passes its payload to the matching
 * S3Avro sender, to a Google Analytics hit sent through SendToGoogle, or to both. A few handlers
 * keep state between events: _gameStartRecords, keyed by game name, links a game's start to its
 * end and trigger; _dailyLoginClaimState and its start time link a daily-login start to the claim;
 * _paidGameName and its start time link a paid-game claim start to its success; _prePagePath
 * filters navigations. Most first-time handlers check a DataTrackingConfig flag and set and save
 * it only after sending. Release sends the exit data before releasing S3Avro.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Common.Navigation;
using MelraZo.GoogleAnalytics;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.DataTracking.S3Avro;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using Ixtelin.GoogleAnalytics.Core;
using Microsoft.Practices.Prism.Regions;

namespace MelraZo.Modules.DataTracking
{
    /// <summary>
    /// The handlers of the events that InitializeEx subscribes: each one hands its payload to the
    /// matching Send*ToS3Avro and Send*ToGoogle senders.
    /// </summary>
    public partial class DataTrackingModule : IMelraZoModule
    {
        #region IMelraZoModule Members

        /// <summary>
        /// The Google exit hit is started without waiting; the S3Avro exit is awaited so it is done
        /// before ReleaseS3Avro runs, and IsShutdownFromSystray tells that record which of the two
        /// exits was taken.
        /// </summary>
        public async Task Release()
        {
            // Both exits that release the modules (systray and main UI) are the user's own.
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendExitCortexWithManualHitAsync());
            await SendExitToS3Avro(AppService.IsShutdownFromSystray);
            ReleaseS3Avro();
        }

        public Task UserLoggedIn()
        {
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendLoginHitAsync());
            // The hit runs in the async void SendToGoogle, so there is nothing to await and an
            // already completed task is returned.
            return Task.FromResult<object>(null);
        }

        public Task UserLoggedOut()
        {
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendLogoutHitAsync());
            return Task.FromResult<object>(null);
        }

        #endregion

        #region Start

        private void InitializeGoogle()
        {
            try
            {
                // Falls back to this module's assembly version when there is no entry assembly, as
                // GetEntryAssembly can return null, for example when the process was started from
                // unmanaged code.
                var version = Assembly.GetEntryAssembly()?.GetName().Version ?? typeof(DataTrackingModule).Assembly.GetName().Version;
                CortexGAHitsTracker.Instance.Initialize(version.ToString());
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        /// <summary>
        /// async void, so no caller awaits it: a failed activation lookup is logged and the start
        /// record is still sent, with isPro false. The Google start hit tells a start with Windows
        /// from a manual one.
        /// </summary>
        private async void OnStart()
        {
            SendToGoogle(() => AppService.IsStartedWithWindows
                ? CortexGAHitsTracker.Instance.SendStartCortexWithAutoBootHitAsync()
                : CortexGAHitsTracker.Instance.SendStartCortexWithManualHitAsync());
            bool isPro = false;
            try
            {
                var activation = await _activationService.GetActivationInfoAsync();
                isPro = activation != null && activation.IsPro;
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
            SendStartToS3Avro(isPro);
        }

        private void OnFirstUserProfile()
        {
            var config = DataTrackingConfig.Instance;
            var user = _accountService.GetCurrentUser();
            // Sent once: the flag is set and saved only after sending, so an event that comes
            // while nobody is logged in, or while the user has no profile, sends nothing and a
            // later event tries again.
            if (config.IsProfileInitialized || user == null || user.Profile == null)
                return;
            SendFirstUserProfileToS3Avro(user.Profile);
            config.IsProfileInitialized = true;
            config.Save();
        }

        private void OnFirstSettingsGeneral()
        {
            var config = DataTrackingConfig.Instance;
            // Same once-only rule, with no precondition: the current AppConfig is sent the first
            // time only.
            if (config.IsBasicDataInitialized)
                return;
            SendFirstSettingsGeneralToS3Avro(AppConfig.Instance);
            config.IsBasicDataInitialized = true;
            config.Save();
        }

        private async void OnFirstBoostSettings()
        {
            try
            {
                var config = DataTrackingConfig.Instance;
                if (config.IsBoostSettingInitialized)
                    return;
                // If GetBoostConfig throws, the flag stays unset and the error is logged, so the
                // next event tries again.
                SendFirstBoostSettingsToS3Avro(await _boostService.GetBoostConfig());
                config.IsBoostSettingInitialized = true;
                config.Save();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private async void OnFirstGamecasterSettings()
        {
            // Unlike the other first-time handlers this keeps no flag, so each call sends the
            // loaded Gamecaster config; without a Gamecaster config manager nothing is sent.
            if (_gamecasterConfigManager == null)
                return;
            try
            {
                SendGamecasterConfigToS3Avro(await _gamecasterConfigManager.LoadConfigAsync());
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private void OnFirstGames()
        {
            var config = DataTrackingConfig.Instance;
            if (config.IsGameInitialized)
                return;
            // The whole game list is sent the first time only; OnGamesRefreshedEvent sends it
            // again on each refresh.
            SendAllGamesToS3Avro(_gamesService.GetGames());
            config.IsGameInitialized = true;
            config.Save();
        }

        #endregion

        #region App events

        private void OnSettingsGeneralChangedEvent(object e)
        {
            SendSettingsGeneralChangeToS3Avro(AppConfig.Instance);
        }

        private void OnShellOpenEvent(ShellOpenTriggers trigger)
        {
            SendShellOpenToS3Avro(trigger);
            // Each open is recorded with its trigger; a trigger not listed below sends no Google
            // hit.
            switch (trigger)
            {
                case ShellOpenTriggers.Systray:
                    SendToGoogle(() => CortexGAHitsTracker.Instance.SendOpenMainUIFromSystrayHitAsync());
                    break;
                case ShellOpenTriggers.External:
                    SendToGoogle(() => CortexGAHitsTracker.Instance.SendOpenMainUIFromExternalHitAsync());
                    break;
                case ShellOpenTriggers.AutoStart:
                    SendToGoogle(() => CortexGAHitsTracker.Instance.SendOpenMainUIFromAutoStartHitAsync());
                    break;
                case ShellOpenTriggers.GameReportNotification:
                    SendToGoogle(() => CortexGAHitsTracker.Instance.SendOpenMainUIFromGameReportNotificationHitAsync());
                    break;
            }
        }

        private void OnShellHideEvent(object e)
        {
            SendShellHideToS3Avro();
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendCloseMainUIHitAsync());
        }

        private void OnShellStateChanged(WindowState state)
        {
            SendShellStateChangeToS3Avro(state);
        }

        private void OnThemeChanged(ThemeNames theme)
        {
            // Any theme other than Dark is sent as a change to Light.
            SendToGoogle(() => theme == ThemeNames.Dark
                ? CortexGAHitsTracker.Instance.SendThemeChangeToDarkAsync()
                : CortexGAHitsTracker.Instance.SendThemeChangeToLightAsync());
        }

        private void OnAppUnhandleException(Exception exception)
        {
            if (exception != null)
                SendToGoogle(() => CortexGAHitsTracker.Instance.SendExceptionHitAsync(exception.ToString()));
        }

        #endregion

        #region Games events

        /// <summary>
        /// A start from this program comes first and carries how the game was launched; the
        /// game-manager start that follows keeps it.
        /// </summary>
        private void OnGameStartFormCortexEvent(GameStartedFromCortexData data)
        {
            if (data == null || string.IsNullOrEmpty(data.GameName))
                return;
            // A later start from this program for the same name replaces the record, with a new
            // time and trigger source.
            _gameStartRecords[data.GameName] = new GameStartInfo(data.GameName, DateTime.Now, data.TriggerSource, true);
        }

        private void OnGameStartEvent(Game game)
        {
            if (game == null || string.IsNullOrEmpty(game.Name))
                return;
            // A game-manager start with no record creates a new one; an existing record, as made
            // by OnGameStartFormCortexEvent, keeps its trigger source and only gets a new start
            // time, so the session is timed from this event.
            var record = _gameStartRecords.AddOrUpdate(game.Name,
                name => new GameStartInfo(name, DateTime.Now, false),
                (name, existing) => { existing.StartTime = DateTime.Now; return existing; });

            GameLaunchMethod method = GameLaunchMethod.External;
            // Mapping: Systray or MiniWindow gives Systray, any other trigger gives MainUI, and a
            // record with no trigger source gives External.
            if (record.TriggerSource.HasValue)
            {
                method = record.TriggerSource == TriggerSources.Systray || record.TriggerSource == TriggerSources.MiniWindow
                    ? GameLaunchMethod.Systray
                    : GameLaunchMethod.MainUI;
            }
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendLaunchGameHitAsync(game.Name.ToLowerInvariant(), method));
        }

        private void OnGameEndEvent(Game game)
        {
            GameStartInfo record;
            // TryRemove reads and drops the record in one step, so an end with no matching start
            // sends nothing and a second end for the same game is ignored.
            if (game == null || string.IsNullOrEmpty(game.Name) || !_gameStartRecords.TryRemove(game.Name, out record))
                return;
            DateTime exit = DateTime.Now;
            SendExitGameToS3Avro(game.Name, game.ID.GameGUID.ToString("D"), record.StartTime, exit, record.TriggerSource);
            // The play time is sent in whole seconds, truncated: a session of 95.8 s is sent as
            // 95.
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendExitGameHitAsync(game.Name.ToLowerInvariant(), (long)Math.Truncate((exit - record.StartTime).TotalSeconds)));
        }

        private async void OnFPSRecordFinished(FpsRecordData data)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                // Nothing is recorded when no game-detect module is registered with the S3Avro
                // service or when data is null.
                if (module == null || data == null)
                    return;

                var boostConfig = await _boostService.GetBoostConfig();
                // The end time is converted to UTC before formatting, missing names become empty
                // strings, machine info is read for each record, and BoostEnabled is false when no
                // boost config comes back.
                module.AddFPSRecord(new S3Avro.Models.FPSRecord
                {
                    GameName = data.GameName ?? string.Empty,
                    GameEntryID = data.GameEntryID ?? string.Empty,
                    MaxFPS = data.MaxFPS,
                    MinFPS = data.MinFPS,
                    AvgFPS = data.AvgFPS,
                    EndTime = S3AvroFormater.FormatDate(data.EndTime.ToUniversalTime()),
                    Duration = data.Duration,
                    CPUInfo = PCInfoHelper.GetCPUInfo() ?? string.Empty,
                    GPUInfo = PCInfoHelper.GetGPUInfo() ?? string.Empty,
                    RAMInfo = PCInfoHelper.GetMemorySize().ToString(),
                    OSInfo = PCInfoHelper.GetOsName() ?? string.Empty,
                    BoostEnabled = boostConfig != null && boostConfig.IsAutoBoost
                });
                // Awaited inside the try, so a failure here is logged like the others instead of
                // escaping the async void handler.
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        private void OnGameAddedEvent(Game game)
        {
            SendGameAddedToS3Avro(game);
        }

        private void OnGameAddFailedEvent(GameAddFailedInfo info)
        {
            SendGameAddedFailedToS3Avro(info.Game, info.ErrorMessage);
        }

        private void OnGameDeletedEvent(Game game)
        {
            SendGameDeletedToS3Avro(game);
        }

        private void OnGameSettingChangedEvent(GameSettingChangedEventArgs e)
        {
            // A favourite toggle and an edit of nickname, launch parameters, work directory or
            // cover go as different records; changes of any other property are not tracked.
            if (e.PropertyName == Game.IsFavoritedPropertyName)
            {
                SendGameFavouriteChangedToS3Avro(e.Game);
            }
            else if (e.PropertyName == Game.NickNamePropertyName || e.PropertyName == Game.LaunchParamsPropertyName
                || e.PropertyName == Game.WorkDirectoryPropertyName || e.PropertyName == Game.CoverPropertyName)
            {
                SendGameEditToS3Avro(e.Game);
            }
        }

        private void OnGamesRefreshedEvent(object e)
        {
            SendAllGamesToS3Avro(_gamesService.GetGames());
        }

        #endregion

        #region Boost events

        private void OnBoostSettingsChangedEvent(BoostConfig config)
        {
            SendBoostSettingsChangeToS3Avro(config);
        }

        private void OnBoostStartEvent(BoostStartData data)
        {
            SendBoostStartToS3Avro(data);
            // The boost start goes both as a record and as a hit, with the trigger mapped by
            // ToGATrigger.
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendBoostStartHitAsync(ToGATrigger(data.Trigger)));
        }

        private void OnBoostCompletedEvent(BoostCompletedData data)
        {
            SendBoostCompletedToS3Avro(data);
        }

        private void OnRestoreStartEvent(BoostActionTriggerSources trigger)
        {
            SendRestoreStartToS3Avro(trigger);
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendBoostRestoreAsync(ToGATrigger(trigger)));
        }

        private void OnDefragTaskStateChangedEvent(TaskStates state)
        {
            // Only the move into Processing counts as a start; other task states send nothing.
            if (state == TaskStates.Processing)
                SendDefragStartToS3Avro();
        }

        private void OnDefragAddItemEvent(DefragItem item)
        {
            SendDefragAddItemToS3Avro();
        }

        private void OnDiagnoseTaskStateChangedEvent(TaskStates state)
        {
            // Same rule as for defrag: only Processing sends a start.
            if (state == TaskStates.Processing)
                SendDiagnoseStartToS3Avro();
        }

        private void OnTweakStartedEvent(bool isCustom)
        {
            SendTweakStartToS3Avro(isCustom);
        }

        private void OnTweakExportEvent(object e)
        {
            SendTweakExportToS3Avro();
        }

        private void OnTweakImportEvent(object e)
        {
            SendTweakImportToS3Avro();
        }

        private void OnTweakRevertToIxtelinDefaultEvent(object e)
        {
            SendTweakRevertToIxtelinDefaultToS3Avro();
        }

        private void OnTweakRevertToWindowsDefaultEvent(object e)
        {
            SendTweakRevertToWindowsDefaultS3Avro();
        }

        private static BoostAndRestoreTriggerType ToGATrigger(BoostActionTriggerSources trigger)
        {
            // Any trigger source other than Hotkey, MainUI and SystemTray is sent as Automatic.
            switch (trigger)
            {
                case BoostActionTriggerSources.Hotkey:
                    return BoostAndRestoreTriggerType.Hotkey;
                case BoostActionTriggerSources.MainUI:
                    return BoostAndRestoreTriggerType.MainUI;
                case BoostActionTriggerSources.SystemTray:
                    return BoostAndRestoreTriggerType.Systray;
                default:
                    return BoostAndRestoreTriggerType.Automatic;
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Only a change of the first or second level is a navigation-bar change.
        /// </summary>
        private void OnNavigationChangedEvent(RegionNavigationEventArgs e)
        {
            try
            {
                var path = PagePath.FromUri(e.Uri);
                // The first navigation always sends, as there is no earlier path; after that,
                // going from A/B/x to A/B/y sends nothing while going to A/C sends one record.
                if (_prePagePath == null || _prePagePath.FirstName != path.FirstName || _prePagePath.SecondName != path.SecondName)
                {
                    SendNavigationChangedToS3Avro(path.FirstName, path.SecondName);
                }
                // Stored on every navigation, changed or not, so the next one is compared with the
                // page just left; when FromUri throws, the earlier path stays.
                _prePagePath = path;
            }
            catch (Exception exp)
            {
                LogService.Error(exp.ToString());
            }
        }

        #endregion

        #region Deals events

        private void OnDealsOpenGameSourceEvent(DealsOpenGameSourceArgs e)
        {
            SendOpenDealsGameSourceToS3Avro(e.GameName, e.Platform);
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendOpenStoreForPurchaseHitAsync(e.GameName, e.Platform));
        }

        private void OnDealsWebPageExecuteCommandEvent(DealsWebPageCommandNames command)
        {
            // Of the web-page commands only the daily-login claim starts a claim timing.
            if (command == DealsWebPageCommandNames.ClaimDailyLoginZSilver)
                StartDailyLoginClaim(DailyLoginClaimStates.ClaimButtonStart, DailyLoginClaimSources.ClaimButton);
        }

        private void OnDealsDailyLoginSysNotificationClickedEvent(object e)
        {
            StartDailyLoginClaim(DailyLoginClaimStates.SysNotificationStart, DailyLoginClaimSources.SystemNotification);
        }

        private void OnDealsDailyLoginAppNotificationClickedEvent(object e)
        {
            StartDailyLoginClaim(DailyLoginClaimStates.AppNotificationStart, DailyLoginClaimSources.AppNotification);
        }

        private void OnDealsWebPageNavigateEvent(DealsWebPageNavigationRequest request)
        {
            if (request.To == DealsWebPageNames.DailyLoginCampaign)
                StartDailyLoginClaim(DailyLoginClaimStates.NavigateStart, DailyLoginClaimSources.RewardTab);
        }

        private void StartDailyLoginClaim(DailyLoginClaimStates state, DailyLoginClaimSources source)
        {
            // A new start replaces any unfinished one, so a claim is timed from, and credited to,
            // the latest entry point.
            _dailyLoginClaimState = state;
            _dialyLoginClaimStartTime = DateTime.Now;
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendRewardsClaimDailyLoginStart(source));
        }

        /// <summary>
        /// A claim counts only after one of the four starts; its entry point names the source.
        /// </summary>
        private void OnDealsClaimedDailyLoginEvent(int zsilver)
        {
            DailyLoginClaimStates state = _dailyLoginClaimState;
            // The state is tested as flags: a claim counts only when the state shares a bit with
            // Start, so a claim with no start before it, or a second claim after a success, sends
            // nothing.
            if ((state & DailyLoginClaimStates.Start) == 0)
                return;
            // Start bits are cleared and Success set before sending, so one start yields at most
            // one success.
            _dailyLoginClaimState = (state & ~DailyLoginClaimStates.Start) | DailyLoginClaimStates.Success;

            DailyLoginClaimSources source;
            // Any started state other than the three checked, NavigateStart among them, counts as
            // RewardTab.
            if (state == DailyLoginClaimStates.ClaimButtonStart)
                source = DailyLoginClaimSources.ClaimButton;
            else if (state == DailyLoginClaimStates.SysNotificationStart)
                source = DailyLoginClaimSources.SystemNotification;
            else if (state == DailyLoginClaimStates.AppNotificationStart)
                source = DailyLoginClaimSources.AppNotification;
            else
                source = DailyLoginClaimSources.RewardTab;

            // Milliseconds since the latest StartDailyLoginClaim, taken once so both hits use it:
            // a claim 1.25 s after the start gives 1250.
            long time = (long)(DateTime.Now - _dialyLoginClaimStartTime).TotalMilliseconds;
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendRewardsClaimDailyLoginSuccess(source));
            SendToGoogle(() => CortexGAHitsTracker.Instance.SendRewardsClaimDailyLoginPerformance(source, time));
        }

        private void OnDealsGameClaimingEvent(DealsPaidGameClaimingData data)
        {
            // Only one paid-game claim is timed at a time: a new start replaces the name and start
            // time of any earlier one.
            _paidGameClaimStartTime = DateTime.Now;
            _paidGameName = data.GameName;
            SendOnPaidGameClaimStartToGoogle(data.GameName, data.Trigger);
        }

        private void OnDealsPaidGameClaimedEvent(DealsPaidGameClaimedData data)
        {
            SendOnPaidGameClaimSuccessToGoogle(data.GameName, data.Trigger);
            // The success hit is always sent, but the performance hit only when the claimed game
            // is the one whose start was recorded; clearing the name stops a repeated success from
            // being timed again.
            if (data.GameName == _paidGameName)
            {
                SendOnPaidGameClaimPerformanceToGoogle(data.GameName, DateTime.Now - _paidGameClaimStartTime);
                _paidGameName = null;
            }
        }

        private void OnDealsPaidGameClaimFailedEvent(DealsPaidGameClaimFailedData data)
        {
            // A failure only ends the timing of the matching claim; no hit is sent.
            if (data.GameName == _paidGameName)
                _paidGameName = null;
        }

        private void OnDealsWebPageAuthenticationFailedEvent(DealsWebPageAuthenticationFailedData data)
        {
            string description = "Authentication failed: " + data.Url;
            // IsRewards picks whether the failure goes as a Rewards or a Deals load failure.
            if (data.IsRewards)
                SendOnRewardsFailedToLoadToGoogle(description);
            else
                SendOnDealsFailedToLoadToGoogle(description);
        }

        private void OnDealsWebPageLoadErrorEvent(DealsWebPageLoadErrorData data)
        {
            string description = data.ErrorText + ": " + data.FailedUrl;
            if (data.IsRewards)
                SendOnRewardsFailedToLoadToGoogle(description);
            else
                SendOnDealsFailedToLoadToGoogle(description);
        }

        private static ClaimPaidGameEventTriggers ClaimTriggerToGATrigger(ClaimTriggers trigger)
        {
            // Any trigger other than Retry and PreviousAppRun maps to GameExit.
            switch (trigger)
            {
                case ClaimTriggers.Retry:
                    return ClaimPaidGameEventTriggers.Retry;
                case ClaimTriggers.PreviousAppRun:
                    return ClaimPaidGameEventTriggers.PreviousAppRun;
                default:
                    return ClaimPaidGameEventTriggers.GameExit;
            }
        }

        #endregion

        #region Gamecaster events

        private void OnGamecasterEnabledEvent(bool isEnabled)
        {
            if (isEnabled)
                SendEnableGamecasterToGoogle();
            else
                SendDisableGamecasterToGoogle();
        }

        private void OnImageCapturedEvent(GamecasterOperationInfo e)
        {
            SendImageCapturedToS3Avro(e);
            SendTakeScreenshotToGoogle(e);
        }

        private void OnRecordStartedEvent(GamecasterOperationInfo e)
        {
            SendRecordStartedToS3Avro(e);
            SendRecordStartToGoogle(e);
        }

        private void OnRecordStoppedEvent(GamecasterOperationInfo e)
        {
            SendRecordStoppedToS3Avro(e);
            SendRecordEndToGoogle(e);
        }

        private void OnStreamStartedEvent(GamecasterOperationInfo e)
        {
            SendStreamStartedToS3Avro(e);
            SendStreamStartToGoogle(e);
        }

        private void OnStreamStoppedEvent(GamecasterOperationInfo e)
        {
            SendStreamStoppedToS3Avro(e);
            SendStreamEndToGoogle(e);
        }

        private void OnShareOnSocialEvent(ShareOnSocialOperationInfo e)
        {
            SendShareToS3Avro(e);
        }

        private void OnSimbaStateChangedEvent(bool isPlugged)
        {
            SendSimbaStateChangeToS3Avro(isPlugged);
        }

        #endregion

        #region User events

        private void OnUserProfileChanged(User user)
        {
            // A change with no user or no profile is dropped.
            if (user != null && user.Profile != null)
                SendUserProfileChangeToS3Avro(user.Profile);
        }

        #endregion

        /// <summary>
        /// Sends one hit as the Send*ToGoogle senders do: nothing in debug mode, failures logged.
        /// </summary>
        private async void SendToGoogle(Func<Task<SendingHitResult>> send)
        {
            // The delegate is not even called in debug mode, so no hit is started.
            if (_isDebugMode)
            {
                return;
            }

            try
            {
                // The hit starts only when the delegate is called here, so an exception from it or
                // from its task lands in the catch, as an async void method has no caller that
                // could see it; a false Success is logged with its payload and exception.
                var result = await send();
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
    }
}
