/*
 * Connects the deals service to the application's module lifecycle, its event bus and three
 * self-rescheduling timers. InitializeEx fetches the server time, subscribes to events, creates
 * the timers in a disabled state, and then runs a first heartbeat, ZSilver reward check and
 * language sync both before and after initializing the service. Each timer is one-shot: its
 * callback re-arms it after finishing, so the heartbeat and stream timers repeat every 15 minutes
 * and the ZSilver timer every 45. Stream events store the current stream in a field that the
 * stream timer reads. Release unsubscribes the events and disposes everything that InitializeEx
 * set up.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Models;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using System.Threading;
using MelraZo.Interfaces.Deals;

namespace MelraZo.Services.Deals
{
    /// <summary>
    /// Exported through Prism's MEF module catalog, so the container creates the instance and calls
    /// the lifecycle methods below.
    /// </summary>
    [ModuleExport(typeof(DealsServiceModule))]
    public class DealsServiceModule: IMelraZoModule
    {
        private IDealsService _dealsService;
        private IAccountService _accountService;

        /// <summary>
        /// All three timers are created with Timeout.Infinite in
        /// InitializeNoNeedDealsInitializedPart and stay null before that call and after Release;
        /// every re-arm checks for null first.
        /// </summary>
        private Timer _heartbeatTimer;
        private Timer _zSilverCheckTimer;
        /// <summary>
        /// Set while a ZSilver reward request is running, so overlapping callbacks return early and
        /// invalid-reward notifications do not reschedule a check that is already running.
        /// </summary>
        private bool _isZSilverChecking;
        private Timer _streamTimer;
        /// <summary>
        /// Written by the stream start and stop handlers and read by StreamTimerCallback; null
        /// means no stream is active.
        /// </summary>
        private GamecasterOperationInfo _currentStreamInfo;


        /// <summary>
        /// MEF supplies both services when it creates the module.
        /// </summary>
        [ImportingConstructor]
        public DealsServiceModule(IDealsService dealsService,
            IAccountService accountService)
        {
            _dealsService = dealsService;
            _accountService = accountService;
        }

        public void Initialize()
        {
        }


        public void InitializeBeforeLogin()
        {
        }

        public async Task InitializeEx()
        {
            // The outer catch handles anything the inner steps do not, so a failure during startup
            // is logged instead of being thrown to the module loader.
            try
            {
                try
                {
                    await _dealsService.GetServerTimeAsync();
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("Get server time failed.\r\n{0}",e));
                }
                

                // Subscriptions and timers must exist before FirstRequest, because the callbacks
                // only re-arm timers that are non-null.
                InitializeNoNeedDealsInitializedPart();

                // FirstRequest is async void and is not awaited, so this first round runs at the
                // same time as InitializeAsync, before the service is initialized.
                FirstRequest();

                try
                {
                    await _dealsService.InitializeAsync();
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("Initialize DealsService Failed.\r\n{0}", e));
                }

                // A second round after initialization. If the first ZSilver check is still
                // running, this call returns early because of the _isZSilverChecking gate.
                FirstRequest();

            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
            
        }


        public string PreRelease(bool canConfirm)
        {
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }


        /// <summary>
        /// Undoes InitializeEx. Exceptions are logged, and a completed task is returned in every
        /// case.
        /// </summary>
        public Task Release()
        {
            try
            {
                EventService.GetEvent<GameStartedFromGMSEvent>().Unsubscribe(OnGameStartEvent);
                EventService.GetEvent<GameEndedFromGMSEvent>().Unsubscribe(OnGameEndEvent);

                // Nulling each timer after disposing it makes the null checks in the callbacks
                // skip re-arming a disposed timer.
                if (_heartbeatTimer != null)
                {
                    _heartbeatTimer.Dispose();
                    _heartbeatTimer = null;
                } 
                if (_zSilverCheckTimer != null)
                {
                    _zSilverCheckTimer.Dispose();
                    _zSilverCheckTimer = null;
                }
                if (_streamTimer != null)
                {
                    _streamTimer.Dispose();
                    _streamTimer = null;
                }

                EventService.GetEvent<StreamStartedEvent>().Unsubscribe(OnStreamStartedEvent);
                EventService.GetEvent<StreamStoppedEvent>().Unsubscribe(OnStreamStoppedEvent);
                EventService.GetEvent<DealsInvalidRewardsNotificationEvent>().Unsubscribe(OnInvalidRewardsNotification);
                EventService.GetEvent<DealsPaidGameClaimedEvent>().Unsubscribe(OnDealsGameLaunchClaimed);

                LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;

                ((IDisposable)_dealsService).Dispose();

            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
                
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Exceptions from Uninitialize are logged and swallowed, so logout continues.
        /// </summary>
        public Task UserLoggedOut()
        {
            try
            {
                _dealsService.Uninitialize();
            }
            catch(Exception e)
            {
                LogService.Error(e.ToString());
            }

            return Task.FromResult<object>(null);
        }

        public async Task UserLoggedIn()
        {
            try
            {
                // The service is uninitialized only when it is Initialized, then initialized
                // again, so logging in again starts from a fresh state for the new user.
                if (_dealsService.Status == DealsServiceStatuses.Initialized)
                {
                    _dealsService.Uninitialize();
                }

                await _dealsService.InitializeAsync();

                // Runs after InitializeAsync so the comparison uses the new user's
                // CurrentUserSettings.
                await SetUserLanguageAsync(LanguageService.Resource.CurrentLanguageTag);
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());

            }
        }


        /// <summary>
        /// GMS game end events are forwarded to the recorder using only the game's GUID.
        /// </summary>
        private void OnGameEndEvent(MelraZo.Interfaces.Games.Models.Game obj)
        {
            (_dealsService as DealsService).GameLaunchRecorder.SendGameEnd(obj.ID.GameGUID);
        }

        private void OnGameStartEvent(MelraZo.Interfaces.Games.Models.Game obj)
        {
            (_dealsService as DealsService).GameLaunchRecorder.SendGameStart(obj.Name, obj.Platform, obj.ID.GameGUID);
        }


        #region Private functions

        private void InitializeNoNeedDealsInitializedPart()
        {
            EventService.GetEvent<StreamStartedEvent>().Subscribe(OnStreamStartedEvent, ThreadOption.PublisherThread);
            EventService.GetEvent<StreamStoppedEvent>().Subscribe(OnStreamStoppedEvent, ThreadOption.PublisherThread);

            EventService.GetEvent<DealsInvalidRewardsNotificationEvent>().Subscribe(OnInvalidRewardsNotification, ThreadOption.PublisherThread);
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Subscribe(OnDealsGameLaunchClaimed, ThreadOption.PublisherThread);

            EventService.GetEvent<GameStartedFromGMSEvent>().Subscribe(OnGameStartEvent, ThreadOption.PublisherThread);
            EventService.GetEvent<GameEndedFromGMSEvent>().Subscribe(OnGameEndEvent, ThreadOption.PublisherThread);

            
            _streamTimer = new Timer(StreamTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _heartbeatTimer = new Timer(HeartbeatTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _zSilverCheckTimer = new Timer(ZSilverCheckTimerCallback, null, Timeout.Infinite, Timeout.Infinite);


            LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;

            (_dealsService as DealsService).GameLaunchRecorder.ClaimPreviousAppLifecycle();
        }

        /// <summary>
        /// Runs the same work the timers do, once. The heartbeat is awaited, so it re-arms its
        /// timer before the ZSilver check starts.
        /// </summary>
        private async void FirstRequest()
        {
            await HeartbeatTimerCallbackInner(null);
            
            ZSilverCheckTimerCallback(null);

            await SetUserLanguageAsync(LanguageService.Resource.CurrentLanguageTag);
        }

        /// <summary>
        /// SetUserLanguageAsync already logs failures of the service call, so this catch only sees
        /// exceptions thrown outside that call.
        /// </summary>
        private async void Resource_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            try
            {
                await SetUserLanguageAsync(e.LanguageTag);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        private async Task SetUserLanguageAsync(string languageTag)
        {
            var userSettings = _dealsService.CurrentUserSettings;

            // The comparison ignores case, so "en-US" matches "en-us" and nothing is sent. When
            // there are no settings yet, the call is always made.
            if (userSettings == null || !string.Equals(userSettings.Language, languageTag, StringComparison.InvariantCultureIgnoreCase))
            {
                try
                {
                    await _dealsService.SetUserLanguage(languageTag);
                    LogService.Info(string.Format("Set deals language success:{0}", languageTag));
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("SetUserLanguage failed.\r\n{0}", e));
                }
            }
            else
            {
                LogService.Info(string.Format("Deals language as same as local, no need set, languageTag={0}", languageTag));
            }
        }


        /// <summary>
        /// This is the timer entry point. It wraps the awaitable version, which FirstRequest calls
        /// directly.
        /// </summary>
        private async void HeartbeatTimerCallback(object target)
        {
            await HeartbeatTimerCallbackInner(target);
        }

        private async Task HeartbeatTimerCallbackInner(object target)
        {
            try
            {
                PaidToPlayInfo playInfo;

                try
                {
                    // A null result means there is no reward to record, so only a non-null
                    // PaidToPlayInfo reaches the recorder.
                    playInfo = await _dealsService.SendHeartbeatAsync();
                    LogService.Info("SendHeartbeatAsync success.");

                    if (playInfo != null)
                    {
                        (_dealsService as DealsService).GameLaunchRecorder.SetReward(playInfo);
                    }
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("SendHeartbeatAsync failed.\r\n{0}", e));
                }


                // The re-arm is outside the inner try, so a failed heartbeat is still retried
                // after 15 minutes.
                var waitTimeSpan = TimeSpan.FromMinutes(15);

                // Enable the heartbeat again with the new interval
                if (_heartbeatTimer != null)
                {
                    // A period of -1 ms disables periodic signaling, so the timer fires once and
                    // the next callback arms it again.
                    _heartbeatTimer.Change(waitTimeSpan, TimeSpan.FromMilliseconds(-1));
                }
            }
            catch (Exception e)
            {
                LogService.Error(string.Format("HeartbeatTimeCallback failed.\r\n{0}", e));
            }
        
        }


        private async void ZSilverCheckTimerCallback(object target)
        {
            // For example, if a notification shortens the wait to 4 seconds while a 45-minute
            // check is still awaiting the service, the extra firing returns here without making a
            // request.
            if (_isZSilverChecking)
            {
                return;
            }

            _isZSilverChecking = true;

            try
            {
                try
                {
                    var rewards = await _dealsService.GetUserZSilverReward();

                    // Rewards are published on the event bus before they are logged. An exception
                    // from either step goes to the catch below and skips the rest of the block.
                    EventService.GetEvent<DealsUserZSilverRewardEvent>().Publish(rewards);

                    LogService.Info(string.Format("GetUserZSilverReward success, reward count={0}.", rewards.Count));
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("GetUserZSilverReward failed.\r\n{0}", e));
                }


                // As with the heartbeat, the timer is re-armed for 45 minutes whether or not the
                // request succeeded.
                var waitTimeSpan = TimeSpan.FromMinutes(45);

                if (_zSilverCheckTimer != null)
                {
                    _zSilverCheckTimer.Change(waitTimeSpan, TimeSpan.FromMilliseconds(-1));
                }
            }
            catch (Exception e)
            {
                LogService.Error(string.Format("ZSilverCheckTimerCallback failed.\r\n{0}", e));
            }
            finally
            {
                // The finally block clears the gate on every path, including the early re-arm
                // failure path.
                _isZSilverChecking = false;
            }
        }



        /// <summary>
        /// A claimed paid game triggers the same early reward check as an invalid-rewards
        /// notification.
        /// </summary>
        private void OnDealsGameLaunchClaimed(DealsPaidGameClaimedData data)
        {
            OnInvalidRewardsNotification(null);
        }

        private void OnInvalidRewardsNotification(object obj)
        {
            // Moves the next ZSilver check forward to 4 seconds from now, replacing any pending
            // 45-minute due time. This is skipped while a check is running, and that check sets
            // its own 45-minute due time when it finishes.
            if (!_isZSilverChecking && _zSilverCheckTimer != null)
            {
                _zSilverCheckTimer.Change(4000, -1);
            }
        }


        private async void OnStreamStartedEvent(GamecasterOperationInfo e)
        {
            try
            {
                // The stream info is stored before the awaited send, so the stream timer has data
                // even if the send throws. The timer is armed only after a successful send.
                _currentStreamInfo = e;

                LogService.Info("Send streaming start.");

                await _dealsService.SendStreamingDataAsync(true, e.StreamPlatform, e.SessionID, e.GameName,
                    e.VideoCardName);

                if (_streamTimer != null)
                {
                    _streamTimer.Change(TimeSpan.FromMinutes(15), TimeSpan.FromMilliseconds(-1));
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        private async void OnStreamStoppedEvent(GamecasterOperationInfo e)
        {
            // The timer is disabled before the info is cleared, so no new periodic send starts for
            // a stopped stream.
            if (_streamTimer != null)
            {
                _streamTimer.Change(-1, -1);
            }

            try
            {
                _currentStreamInfo = null;
                LogService.Info("Send streaming end.");
                await _dealsService.SendStreamingDataAsync(false, e.StreamPlatform, e.SessionID, e.GameName,
                    e.VideoCardName);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        private async void StreamTimerCallback(object state)
        {
            // The field is copied to a local so that a stop event clearing it during the await
            // cannot null the values used below.
            var current = _currentStreamInfo;

            // A firing after a stop finds null and returns without re-arming, which ends the
            // cycle.
            if (current == null)
            {
                return;
            }

            try
            {
                LogService.Info("Send streaming end.");
                await _dealsService.SendStreamingDataAsync(false, current.StreamPlatform, current.SessionID, current.GameName,
                    current.VideoCardName);
            }
            catch (Exception e)
            {
                LogService.Error(string.Format("SendStreamingDataAsync failed.\r\n{0}",e));
            }

            // Re-arms every 15 minutes whether or not the send succeeded, as long as a stream was
            // active when the callback began.
            if (_streamTimer != null)
            {
                _streamTimer.Change(TimeSpan.FromMinutes(15), TimeSpan.FromMilliseconds(-1));
            } 
        }

        #endregion
    }
}
