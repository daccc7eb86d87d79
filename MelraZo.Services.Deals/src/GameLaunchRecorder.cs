/*
 * Tracks play sessions of games that belong to a paid-play reward, reports their starts and
 * heartbeats to the deals service, and claims the reward when a game ends, when the reward window
 * closes, or when the system resumes. SetReward sets the window, rates and supported entries and
 * arms one-shot start and end timers. SendGameStart and SendGameEnd create GameLaunchItem records
 * and move them from _gameItems to _claimItems. A periodic request timer drives two background
 * loops, SendGameLaunchData and DoClaim; each uses a running flag and a need-again flag so that
 * repeated triggers merge into one extra pass. Claim outcomes go into _currentClaimedZSilverCache
 * and are published as events, and pending items are written to GameLaunchCacheConfig so that a
 * later run can claim them; list and flag state is guarded by _lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Win32;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Services.Deals
{
    /// <summary>
    /// Disposable; Dispose disposes the start, end and request timers and unhooks the power
    /// handler. After that, the public queries return their negative answer and the mutators return
    /// without doing anything.
    /// </summary>
    public class GameLaunchRecorder : IDisposable
    {
        /// <summary>
        /// Id of the reward last passed to SetReward. It is stamped on each item queued for claim,
        /// and DoClaim falls back to it only when an item's own RewardID is not positive.
        /// </summary>
        private int _rewardID;
        /// <summary>
        /// Entries of the current reward, replaced wholesale on every SetReward. An entryID counts
        /// as supported when any PaidGame here reports ContainsID for it; every public entry point
        /// checks this first.
        /// </summary>
        private List<PaidGame> _supportedGameEntries = new List<PaidGame>();
        /// <summary>
        /// One-shot timers armed by SetReward to fire at the reward's start and end; both stay
        /// disarmed (Infinite) until then.
        /// </summary>
        private Timer _startTimer;
        private Timer _endTimer;
        /// <summary>
        /// One-shot timer whose callback recomputes the game labels and re-arms itself for the next
        /// window boundary.
        /// </summary>
        private Timer _doubleLabelTimer;
        /// <summary>
        /// Periodic heartbeat that sends game launch data and runs a claim round while the reward
        /// is active.
        /// </summary>
        private Timer _netRequestTimer;
        /// <summary>
        /// Reward and double-rate window bounds; DateTime.MinValue on either side means that side
        /// is open.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;
        private DateTime _doubleStartTime;
        private DateTime _doubleEndTime;
        /// <summary>
        /// Per-minute rates copied into label info: the normal rate for plain entries and the
        /// featured rate for featured ones.
        /// </summary>
        private double _normalMinutelyZSilverRate;
        private double _featuredMinutelyZSilverRate;
        /// <summary>
        /// Games currently running, at most one per entryID because SendGameStart ignores a second
        /// start of the same entry.
        /// </summary>
        private List<GameLaunchItem> _gameItems = new List<GameLaunchItem>();
        /// <summary>
        /// Items waiting for a claim request. An item leaves this list only after the service
        /// returns a result or after its claim time has expired; a failed request keeps it here for
        /// a retry.
        /// </summary>
        private List<GameLaunchItem> _claimItems = new List<GameLaunchItem>();
        /// <summary>
        /// Last claim outcome per entryID. Total &gt; 0 means claimed; any other entry, including
        /// one flagged IsNetworkError after an exception, means failed. The entry is removed when
        /// the same game starts again.
        /// </summary>
        private ConcurrentDictionary<Guid, PaidZSilver> _currentClaimedZSilverCache =
            new ConcurrentDictionary<Guid, PaidZSilver>();
        /// <summary>
        /// Server-time calendar day to which _totalClaimedZSilverCount and _todayZSilverDepleted
        /// belong; MinValue until the first SetReward or claim round sets it.
        /// </summary>
        private DateTime _totalClaimedZSilverDay = DateTime.MinValue;
        /// <summary>
        /// True while inside the reward window. It is set by StartTimerCallback and cleared by
        /// EndTimerCallback or by a SetReward whose start is still ahead.
        /// </summary>
        private bool _isRewardActived;
        private bool _isDisposed;
        /// <summary>
        /// Guards the lists, the flags and _ptpGameInfos. Monitor locks are reentrant, so SetReward
        /// can call the timer callbacks directly while holding it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Flag pairs that merge triggers: "During" marks a running loop; "NeedAgain" asks that
        /// loop for one more pass over a fresh snapshot.
        /// </summary>
        private bool _isDuringSendGameLaunchData;
        private bool _isNeedSendGameLaunchDataAgain;
        private bool _isDuringClaim;
        private bool _isNeedClaimAgain;
        private IDealsService _dealsService;
        /// <summary>
        /// Set by ClaimPreviousAppLifecycle and taken once by the next DoClaim run, which then
        /// shows a system notification for any earned total.
        /// </summary>
        private bool _isClaimPreviousAppLifecycle;
        /// <summary>
        /// Once-only guard so the persisted items of a previous run are added to _claimItems a
        /// single time.
        /// </summary>
        private bool _isLoadPreviousAppLifecycleData;
        /// <summary>
        /// Heartbeat interval in seconds, from settings.
        /// </summary>
        private int _gameLaunchHeartbeatInvertal;
        /// <summary>
        /// Label info keyed by each game id listed in GMSIDEx. DoubleLabelTimerCallback rebuilds
        /// it, and GetDoubleLabelGames returns a snapshot of it.
        /// </summary>
        private Dictionary<Guid, PtPGameInfo> _ptpGameInfos = new Dictionary<Guid, PtPGameInfo>();
        /// <summary>
        /// Total claimed on _totalClaimedZSilverDay, and the server's flag saying that day's
        /// allowance is used up.
        /// </summary>
        private int _totalClaimedZSilverCount;
        private bool _todayZSilverDepleted;

        public GameLaunchRecorder(IDealsService dealsService)
        {
            // Only the heartbeat interval comes from settings; the reward itself arrives later
            // through SetReward.
            var settings = Properties.Settings.Default;
            _gameLaunchHeartbeatInvertal = settings.GameLaunchHeartbeatInvertal;

            // Converts seconds to milliseconds and uses the result as both due time and period.
            // For example, 30 gives 30000 ms. Any value below 1 gives -1, which Timer treats as
            // Infinite, so no heartbeat ever runs.
            var dueTime = _gameLaunchHeartbeatInvertal < 1 ? -1 : _gameLaunchHeartbeatInvertal * 1000;
            _startTimer = new Timer(StartTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _endTimer = new Timer(EndTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _netRequestTimer = new Timer(RequestTimerCallback, null, dueTime, dueTime);
            _doubleLabelTimer = new Timer(DoubleLabelTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            _dealsService = dealsService;
            // SystemEvents is static, so this subscription keeps the instance reachable until
            // Dispose removes it. The handler runs a claim after the system resumes.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        /// <summary>
        /// Adds the persisted items of an earlier run to the claim queue (once per instance) and
        /// marks the next claim run so that it shows a notification for what it earns.
        /// </summary>
        public void ClaimPreviousAppLifecycle()
        {
            lock (_lock)
            {
                _isClaimPreviousAppLifecycle = true;
                EnsureLoadPreviousLifecycleData();

                StartClaim();
            }

            LogService.Info("Start claim previous cortex launch data.");
        }

        /// <summary>
        /// Replaces the whole reward configuration under the lock, drops running items whose
        /// entries are gone, and decides whether the reward is expired, pending or active, arming
        /// or disarming the timers to match. It throws when both bounds are set and the end is not
        /// after the start.
        /// </summary>
        public void SetReward(PaidToPlayInfo reward)
        {
            // Local clock, used for the timers; the daily counter below uses the service's server
            // time instead.
            var now = DateTime.Now;
            LogService.Info($"SetReward start: {reward}");
            // The order check applies only when both bounds are set; a MinValue bound means
            // open-ended and is never compared.
            if (reward.StartTime != DateTime.MinValue &&
                reward.EndTime != DateTime.MinValue &&
                reward.EndTime <= reward.StartTime)
            {
                throw new Exception("endTime can not smaller or equal than startTime.");
            }

            var worldTime = _dealsService.GetServerTime();
            // Truncates server time to midnight so it can be compared with _totalClaimedZSilverDay
            // as a calendar day.
            var todayTime = new DateTime(worldTime.Year, worldTime.Month, worldTime.Day);
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                _rewardID = reward.ID;
                _startTime = reward.StartTime;
                _endTime = reward.EndTime;
                _doubleStartTime = reward.DoubleStartTime;
                _doubleEndTime = reward.DoubleEndTime;
                _normalMinutelyZSilverRate = reward.MinutelyZSilverRate;
                _featuredMinutelyZSilverRate = reward.FeaturedMinutelyZSilverRate;
                _supportedGameEntries.Clear();
                if (reward.SupportedGameEntries != null &&
                    reward.SupportedGameEntries.Any())
                {
                    foreach (var game in reward.SupportedGameEntries)
                    {
                        _supportedGameEntries.Add(game);
                    }

                    // Lists each supported game id in "D" format, one per line, for the log.
                    var sbGameID = new System.Text.StringBuilder();
                    foreach (var game in _supportedGameEntries)
                    {
                        foreach (var id in game.GMSIDEx)
                        {
                            sbGameID.AppendLine(id.ToString("D"));
                        }
                    }

                    LogService.Info($"Reset supported game list:\r\n{sbGameID}");
                }
                else
                {
                    LogService.Info($"Reset supported game list to empty.");
                }

                LogService.Info($"Update Claim zsilver state, TodayZSilverDepleted:{reward.TodayZSilverDepleted}");
                // The counter belongs to one server day. For example, if the last claim was on day
                // D and SetReward runs on D+1, the count resets to 0 before the new depleted flag
                // is stored.
                if (_totalClaimedZSilverDay != todayTime)
                {
                    _totalClaimedZSilverDay = todayTime;
                    _totalClaimedZSilverCount = 0;
                }

                _todayZSilverDepleted = reward.TodayZSilverDepleted;
                // Recomputes labels 100 ms from now so that they reflect the new window, rates and
                // entries.
                _doubleLabelTimer.Change(100, -1);

                // Running items for entries no longer supported are dropped without a claim.
                RemoveNotSupportedGameItem();

                // Expired reward: both timers are disarmed. If the reward was active,
                // EndTimerCallback runs synchronously on this thread to queue the reported items
                // for claim, and the method returns without looking at the start time.
                if (reward.EndTime != DateTime.MinValue &&
                    reward.EndTime <= now)
                {
                    _startTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    _endTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    LogService.Info($"Set reward to expired.");

                    if (_isRewardActived)
                    {
                        _isRewardActived = false;
                        EndTimerCallback(null);
                        LogService.Info($"Request to claim all data.");
                    }

                    return;
                }
                else
                {
                    // Reaching this branch means EndTime is either MinValue or in the future.
                    if (reward.EndTime > now)
                    {
                        // Keeps the due time within Int32.MaxValue ms, about 24.85 days. A later
                        // end leaves the end timer disarmed, so in that case the reward ends only
                        // through another SetReward.
                        if ((reward.EndTime - now).TotalMilliseconds <= Int32.MaxValue)
                        {
                            _endTimer.Change(reward.EndTime - now, TimeSpan.FromMilliseconds(-1));
                            LogService.Info($"Set reward endTime={reward.EndTime}");
                        }
                        else
                        {
                            _endTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            LogService.Info($"End time is too late, can not over 24.85 days from now, set timer to infinite.");
                        }
                    }
                    else
                    {
                        // EndTime is MinValue here, so the reward has no end.
                        _endTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        LogService.Info($"Set reward endTime to infinite.");
                    }
                }

                // Start still ahead: the reward becomes inactive, but running items stay in
                // _gameItems. StartTimerCallback later gives them fresh sessions.
                if (reward.StartTime != DateTime.MinValue &&
                    reward.StartTime > now)
                {
                    _isRewardActived = false;
                    if ((reward.StartTime - now).TotalMilliseconds <= Int32.MaxValue)
                    {
                        _startTimer.Change(reward.StartTime - now, TimeSpan.FromMilliseconds(-1));
                        LogService.Info($"Set reward startTime={reward.StartTime}");
                    }
                    else
                    {
                        _startTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        LogService.Info($"Start time is too late, can not over 24.85 days from now, set timer to infinite.");
                    }
                }
                else
                {
                    // Start already reached or open. StartTimerCallback runs only on the
                    // inactive-to-active change, so an already active reward keeps its current
                    // sessions; the start timer is disarmed in both cases.
                    LogService.Info($"Set reward startTime to infinite.");
                    if (!_isRewardActived)
                    {
                        _isRewardActived = true;
                        StartTimerCallback(null);
                    }
                    _startTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Records a launch of a supported entry. A second start for an entry already running is
        /// ignored, and each new record gets a fresh SessionID. The start is sent right away only
        /// while the reward is active; otherwise it waits for StartTimerCallback.
        /// </summary>
        public void SendGameStart(string gameName, MelraZo.Interfaces.Games.Models.GamePlatforms platform, Guid entryID)
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                if (!_supportedGameEntries.Any(p => p.ContainsID(entryID)))
                {
                    LogService.Info($"Not support game:name={gameName}, entryID={entryID}");
                    return;
                }

                var item = _gameItems.FirstOrDefault(p => p.EntryID == entryID);
                if (item != null)
                {
                    LogService.Info($"Game areadly started:name={gameName}, entryID={entryID}");
                    return;
                }

                item = new GameLaunchItem
                {
                    Name = gameName,
                    Platform = platform,
                    EntryID = entryID,
                    SessionID = Guid.NewGuid(),
                };
                LogService.Info($"Add game start:name={gameName}, entryID={entryID}, sessionID={item.SessionID}");

                _gameItems.Add(item);

                PaidZSilver oldZSilver;
                // Drops the previous claim outcome for this entry so the state queries stop
                // reporting it for the new session.
                _currentClaimedZSilverCache.TryRemove(entryID, out oldZSilver);

                if (_isRewardActived)
                {
                    StartSendGameLaunchData();
                }
            }
        }

        /// <summary>
        /// Ends the running record for a supported entry. When the reward is active and the item
        /// qualifies, the item moves to the claim queue as a game-end claim. In every other case
        /// the record is discarded; each branch that finds the item removes it from _gameItems.
        /// </summary>
        public void SendGameEnd(Guid entryID)
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                if (!_supportedGameEntries.Any(p => p.ContainsID(entryID)))
                {
                    LogService.Info($"Not support game:entryID={entryID}");
                    return;
                }

                var item = _gameItems.FirstOrDefault(p => p.EntryID == entryID);
                if (item == null)
                {
                    LogService.Info($"Not found game start record:entryID={entryID}");
                    return;
                }

                // Depletion is read once, so the same value drives both the claim condition and
                // the log branches.
                var isZSilverDepleted = TodayZSilverDepleted();

                if (_isRewardActived)
                {
                    // A claim needs all four: the start was reported, the launch time is long
                    // enough, the item predicts an earning, and today's allowance is not depleted.
                    if (item.IsSendStartSuccessed && item.IsLaunchTimeCanClaim() && item.ShouldEarnZSilver() && !isZSilverDepleted)
                    {
                        LogService.Info($"Request to claim:{item}");
                        RemoveGameItemBySessionID(item.SessionID);

                        // The queued item carries the end time and the current reward id, so a
                        // later reward change does not alter which reward it claims.
                        item.ExpectClaimTime = DateTime.Now;
                        item.IsClaimAsGameEnd = true;
                        item.RewardID = _rewardID;
                        _claimItems.Add(item);

                        // Persists before claiming; only items with a successful heartbeat are
                        // written, so a claim still pending at exit can be retried by the next
                        // run.
                        SaveGameItemsAndClaimItems();
                        StartClaim();

                        return;
                    }
                    else if (isZSilverDepleted)
                    {
                        LogService.Info($"Today zSilver is depleted: {entryID}");
                    }
                    else if (!item.IsSendStartSuccessed)
                    {
                        LogService.Warn($"Game start failed before, remove record:{item}");
                    }
                    else if (!item.ShouldEarnZSilver())
                    {
                        LogService.Warn($"Predicated can not earned zsilver:{item}");
                    }
                    else
                    {
                        LogService.Warn($"Game launch time not enough:{item}");
                    }

                    RemoveGameItemBySessionID(item.SessionID);
                }
                else
                {
                    LogService.Info($"Game end before reward start, remove record:{item}");
                    RemoveGameItemBySessionID(item.SessionID);
                }
            }
        }

        /// <summary>
        /// Answers true when the entry already has a cached outcome, is queued for claim, or is
        /// running and would qualify for a claim now. The checks mirror SendGameEnd; the two time
        /// and earning checks are ordered differently from GetGameClaimState, which changes only
        /// the log message.
        /// </summary>
        public bool IsPreClaimOrDuringClaimOrClaimed(Guid entryID)
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return false;
                }

                if (!_supportedGameEntries.Any(p => p.ContainsID(entryID)))
                {
                    LogService.Info($"Not support game:entryID={entryID}");
                    return false;
                }

                if (_currentClaimedZSilverCache.ContainsKey(entryID))
                {
                    LogService.Info($"Game has claimed:entryID={entryID}");
                    return true;
                }

                if (_claimItems.Any(p => p.EntryID == entryID))
                {
                    LogService.Info($"Game is during claim:entryID={entryID}");
                    return true;
                }

                var item = _gameItems.FirstOrDefault(p => p.EntryID == entryID);
                if (item == null)
                {
                    LogService.Info($"Not found game start record:entryID={entryID}");
                    return false;
                }

                if (!_isRewardActived)
                {
                    LogService.Info($"Game end before reward start:entryID={entryID}");
                    return false;
                }

                if (TodayZSilverDepleted())
                {
                    LogService.Info($"Today zSilver is depleted: {entryID}");
                    return false;
                }

                if (!item.IsSendStartSuccessed)
                {
                    LogService.Info($"Game send start failed before:{item}");
                    return false;
                }

                if (!item.ShouldEarnZSilver())
                {
                    LogService.Info($"Predicated can not earned zsilver:{item}");
                    return false;
                }

                if (!item.IsLaunchTimeCanClaim())
                {
                    LogService.Info($"Game launch time not enough:{item}");
                    return false;
                }

                LogService.Info($"Game can claim:{item}");
                return true;
            }
        }

        /// <summary>
        /// Maps the entry to a state in this order. A cached outcome gives Claimed when Total &gt;
        /// 0, otherwise Failed. A queued item gives Claiming. A running, qualifying item gives
        /// NotStart. Anything else gives CanNot. Because the cache is checked first, an entry whose
        /// claim failed and awaits retry reports Failed.
        /// </summary>
        public GameClaimStates GetGameClaimState(Guid entryID)
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return GameClaimStates.CanNot;
                }

                if (!_supportedGameEntries.Any(p => p.ContainsID(entryID)))
                {
                    LogService.Info($"Not support game:entryID={entryID}");
                    return GameClaimStates.CanNot;
                }

                PaidZSilver zSilver;
                if (_currentClaimedZSilverCache.TryGetValue(entryID, out zSilver))
                {
                    LogService.Info($"Game has claimed:entryID={entryID}");
                    return zSilver.Total > 0 ? GameClaimStates.Claimed : GameClaimStates.Failed;
                }

                if (_claimItems.Any(p => p.EntryID == entryID))
                {
                    LogService.Info($"Game is during claim:entryID={entryID}");
                    return GameClaimStates.Claiming;
                }

                var item = _gameItems.FirstOrDefault(p => p.EntryID == entryID);
                if (item == null)
                {
                    LogService.Info($"Not found game start record:entryID={entryID}");
                    return GameClaimStates.CanNot;
                }

                if (!_isRewardActived)
                {
                    LogService.Info($"Game end before reward start:entryID={entryID}");
                    return GameClaimStates.CanNot;
                }

                if (TodayZSilverDepleted())
                {
                    LogService.Info($"Today zSilver is depleted: {entryID}");
                    return GameClaimStates.CanNot;
                }

                if (!item.IsSendStartSuccessed)
                {
                    LogService.Info($"Game send start failed before:{item}");
                    return GameClaimStates.CanNot;
                }

                if (!item.IsLaunchTimeCanClaim())
                {
                    LogService.Info($"Game launch time not enough:{item}");
                    return GameClaimStates.CanNot;
                }

                if (!item.ShouldEarnZSilver())
                {
                    LogService.Info($"Predicated can not earned zsilver:{item}");
                    return GameClaimStates.CanNot;
                }

                LogService.Info($"Game can claim:{item}");
                return GameClaimStates.NotStart;
            }
        }

        /// <summary>
        /// True only for a supported entry while the reward is active; it says nothing about
        /// whether a claim would succeed.
        /// </summary>
        public bool IsSupportedReward(Guid entryID)
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return false;
                }

                if (!_supportedGameEntries.Any(p => p.ContainsID(entryID)))
                {
                    LogService.Info($"Not support game:entryID={entryID}");
                    return false;
                }

                if (_isRewardActived)
                {
                    LogService.Info($"Support reward:entryID={entryID}");
                    return true;
                }

                LogService.Info($"Reward not start:entryID={entryID}");
                return false;
            }
        }

        /// <summary>
        /// Read without the lock and without a day check, so it can lag a running claim round, and
        /// after midnight it shows the previous day's total until the next SetReward or claim round
        /// resets it.
        /// </summary>
        public int TotalClaimedZSilverCountOnToday()
        {
            return _totalClaimedZSilverCount;
        }

        /// <summary>
        /// Lock-free lookup in the concurrent cache; when no outcome is stored it returns a new,
        /// default PaidZSilver.
        /// </summary>
        public PaidZSilver CurrentClaimedZSilver(Guid entryID)
        {
            PaidZSilver zSilver;
            if (_currentClaimedZSilverCache.TryGetValue(entryID, out zSilver))
            {
                return zSilver;
            }

            return new PaidZSilver();
        }

        /// <summary>
        /// After removal, GetGameClaimState falls back to the queue and running-item checks for
        /// this entry.
        /// </summary>
        public void ClearCurrentClaimedZSilver(Guid entryID)
        {
            PaidZSilver zSilver;
            _currentClaimedZSilverCache.TryRemove(entryID, out zSilver);
        }

        /// <summary>
        /// Copies the values under the lock. The PtPGameInfo objects are shared, and
        /// DoubleLabelTimerCallback changes their Flag and rate in place.
        /// </summary>
        public List<PtPGameInfo> GetDoubleLabelGames()
        {
            lock (_lock)
            {
                return _ptpGameInfos.Values.ToList();
            }
        }

        /// <summary>
        /// Idempotent. The background loops check _isDisposed between steps and stop at the next
        /// check.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;

                _startTimer.Dispose();
                _endTimer.Dispose();
                _netRequestTimer.Dispose();
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            }
        }

        /// <summary>
        /// The stored flag is valid only for the day it was recorded. If server time is now on
        /// another day, a stale flag counts as not depleted. For example, a flag set on day D reads
        /// false on D+1 until fresh data arrives.
        /// </summary>
        private bool TodayZSilverDepleted()
        {
            var worldTime = _dealsService.GetServerTime();
            var todayTime = new DateTime(worldTime.Year, worldTime.Month, worldTime.Day);
            if (todayTime != _totalClaimedZSilverDay)
            {
                LogService.Warn("TodayZSilverDepleted record time not matching.");
                return false;
            }

            return _todayZSilverDepleted;
        }

        private void RaisePaidGameChangedEventIfNeed(PaidToPlayInfo oldInfo, PaidToPlayInfo newInfo)
        {
            var oldGames = oldInfo.SupportedGameEntries;
            var newGames = newInfo.SupportedGameEntries;

            var oldCount = oldGames.Count;
            var newCount = newGames.Count;
        }

        /// <summary>
        /// Asks for a claim pass and starts DoClaim on the thread pool when none is running. If a
        /// run is active, the need flag makes its loop do one more pass, so overlapping triggers
        /// produce at most one extra pass.
        /// </summary>
        private async void StartClaim()
        {
            if (_isDisposed)
            {
                return;
            }

            _isNeedClaimAgain = true;
            if (!_isDuringClaim)
            {
                await Task.Run(() => DoClaim());
            }
        }

        /// <summary>
        /// Runs claim passes until no new trigger arrived during the last one. Each pass claims a
        /// snapshot of the queue, records outcomes and publishes events, then updates the daily
        /// total. The previous-lifecycle flag is taken once and applies to every pass of this run.
        /// </summary>
        private async void DoClaim()
        {
            var isClaimPreviousAppLifecycle = false;
            lock (_lock)
            {
                // Double-checked under the lock: StartClaim reads _isDuringClaim without it, so
                // two concurrent starts can both get here, and only one proceeds.
                if (_isDuringClaim)
                {
                    return;
                }
                _isDuringClaim = true;

                isClaimPreviousAppLifecycle = _isClaimPreviousAppLifecycle;
                _isClaimPreviousAppLifecycle = false;
            }

            while (_isNeedClaimAgain)
            {
                // Stays null when no claim succeeded in this pass, so the stored depleted flag is
                // left unchanged below.
                bool? todayZSilverDepleted = null;

                GameLaunchItem[] claimItems;
                lock (_lock)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    claimItems = _claimItems.ToArray();
                    // The need flag is cleared when the snapshot is taken. A trigger arriving
                    // after this point causes another pass that includes any newly queued items.
                    _isNeedClaimAgain = false;
                }

                int totalZSilverCount = 0;
                if (claimItems != null && claimItems.Length > 0)
                {
                    foreach (var item in claimItems)
                    {
                        var needRemoveItem = false;
                        // Trigger precedence: an item from a previous run beats a retry, which
                        // beats a plain game exit.
                        var claimTrigger = ClaimTriggers.GameExit;
                        if (item.IsPreviousAppRun)
                        {
                            claimTrigger = ClaimTriggers.PreviousAppRun;
                        }
                        else if (item.IsClaimFailed)
                        {
                            claimTrigger = ClaimTriggers.Retry;
                        }

                        // An expired item is dropped without a request.
                        if (!item.IsClaimTimeExpired())
                        {
                            try
                            {
                                // The claiming event goes out before the request. A publish
                                // failure is only logged and does not stop the claim.
                                var eventData = new DealsPaidGameClaimingData(item.EntryID, item.Name, claimTrigger);
                                EventService.GetEvent<DealsPaidGameClaimingEvent>().Publish(eventData);
                            }
                            catch (Exception e)
                            {
                                LogService.Warn($"Publish claim start failed.\r\n{e.ToString()}");
                            }

                            try
                            {
                                // The item's own reward id wins, so claims queued under an earlier
                                // reward still go to that reward.
                                var rewardID = (item.RewardID > 0) ? item.RewardID : _rewardID;
                                // NewSessionID is set only on clones made by
                                // ClaimAndResetSessionID. It is passed together with the game-end
                                // flag.
                                var zSilver = await _dealsService.ClaimGameLaunchRewardAsync(rewardID, item.SessionID, item.NewSessionID, item.IsClaimAsGameEnd);

                                todayZSilverDepleted = zSilver.TodayZSilverDepleted;
                                totalZSilverCount += zSilver.Total;
                                needRemoveItem = true;

                                // A claim for a resumed session marks the live item that holds the
                                // new session as started. The next heartbeat pass then sends it a
                                // heartbeat rather than a start.
                                if (item.NewSessionID != null)
                                {
                                    GameLaunchItem newItem = null;
                                    lock (_lock)
                                    {
                                        newItem = _gameItems.FirstOrDefault(p => p.SessionID == item.NewSessionID.Value);
                                    }
                                    if (newItem != null)
                                    {
                                        newItem.IsSendStartSuccessed = true;
                                    }
                                }

                                // Remove-then-add so the newest outcome replaces any earlier one
                                // for this entry.
                                PaidZSilver oldZSilver;
                                _currentClaimedZSilverCache.TryRemove(item.EntryID, out oldZSilver);
                                _currentClaimedZSilverCache.TryAdd(item.EntryID, zSilver);

                                try
                                {
                                    // A success with Total of 0 is published as ClaimFailed with
                                    // no exception and the result attached.
                                    if (zSilver.Total > 0)
                                    {
                                        var claimedEventData = new DealsPaidGameClaimedData(item.EntryID, item.Name, zSilver, claimTrigger);
                                        EventService.GetEvent<DealsPaidGameClaimedEvent>().Publish(claimedEventData);
                                        LogService.Info($"Claim success: {item}, zSilverCount: {zSilver}");
                                    }
                                    else
                                    {
                                        var failedEventData = new DealsPaidGameClaimFailedData(item.EntryID, item.Name, null, claimTrigger, zSilver);
                                        EventService.GetEvent<DealsPaidGameClaimFailedEvent>().Publish(failedEventData);
                                        LogService.Info($"Claim success, but zSilver count is 0: {item}, {zSilver}");
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogService.Warn($"Publish claim result failed.\r\n{e.ToString()}");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The item stays queued (needRemoveItem remains false) and is
                                // retried on the next pass with the Retry trigger. Its game-end
                                // flag is cleared, so the retry is sent with false.
                                item.IsClaimFailed = true;
                                if (item.IsClaimAsGameEnd)
                                {
                                    item.IsClaimAsGameEnd = false;
                                }
                                LogService.Error($"Claim failed: {item}\r\n{ex}");

                                // Only a DealsRequestException counts as a network error. It is
                                // stored in the cache as a PaidZSilver with Total unset, which
                                // GetGameClaimState reports as Failed.
                                var isNetworkError = ex is DealsRequestException;
                                PaidZSilver oldZSilver;
                                _currentClaimedZSilverCache.TryRemove(item.EntryID, out oldZSilver);
                                _currentClaimedZSilverCache.TryAdd(item.EntryID, new PaidZSilver { IsNetworkError = isNetworkError });

                                try
                                {
                                    var eventData = new DealsPaidGameClaimFailedData(item.EntryID, item.Name, ex, claimTrigger, null);
                                    eventData.IsNetworkError = isNetworkError;
                                    EventService.GetEvent<DealsPaidGameClaimFailedEvent>().Publish(eventData);
                                }
                                catch (Exception e)
                                {
                                    LogService.Warn($"Publish claim result failed.\r\n{e.ToString()}");
                                }
                            }

                            // Stops between items once disposed; items not yet reached stay in the
                            // queue.
                            if (_isDisposed)
                            {
                                return;
                            }
                        }
                        else
                        {
                            needRemoveItem = true;
                            LogService.Info($"Claim expired: {item}");
                        }

                        // Removal by session id under the lock, followed by a save, so the
                        // persisted cache drops the item as well.
                        if (needRemoveItem)
                        {
                            lock (_lock)
                            {
                                RemoveCliamItemBySessionID(item.SessionID);
                                SaveGameItemsAndClaimItems();
                            }
                        }
                    }
                }

                var appConfig = AppConfig.Instance;
                // Notifies only for a run started by ClaimPreviousAppLifecycle, only when this
                // pass earned something, and only when both notification settings are on.
                if (totalZSilverCount > 0 &&
                    isClaimPreviousAppLifecycle &&
                    appConfig.SystemNotificationSettings.Enabled &&
                    appConfig.SystemNotificationSettings.ZSilverRelatedEnabled)
                {
                    // The notification is shown through the WPF application dispatcher; if it
                    // fails, the error is logged and the claim state is still updated below.
                    var dispatcher = System.Windows.Application.Current.Dispatcher;
                    try
                    {
                        await dispatcher.BeginInvoke(new Action(() =>
                        {
                            var title = LanguageService.GetText("Systray_zSilverReward");
                            var message = LanguageService.GetText("Deals_YouHaveEarnedZSilver", totalZSilverCount);
                            SystemNotificationService.Show(title, message, null, null);
                        }));
                    }
                    catch (Exception e)
                    {
                        LogService.Error($"Show zSilver notification failed.\r\n{e}");
                    }
                }

                // Adds this pass's total to the server-day counter. For example, a count of 40 on
                // day D plus a pass earning 10 gives 50; if the pass lands on D+1, the count
                // resets to 0 and becomes 10.
                var now = _dealsService.GetServerTime();
                var nowDay = new DateTime(now.Year, now.Month, now.Day);
                lock (_lock)
                {
                    LogService.Info($"Update Claim zsilver state, TodayZSilverDepleted: {todayZSilverDepleted}");
                    if (_totalClaimedZSilverDay != nowDay)
                    {
                        _totalClaimedZSilverDay = nowDay;
                        _totalClaimedZSilverCount = 0;
                    }
                    _totalClaimedZSilverCount += totalZSilverCount;

                    if (todayZSilverDepleted != null)
                    {
                        _todayZSilverDepleted = todayZSilverDepleted.Value;
                    }
                }
            }

            lock (_lock)
            {
                _isDuringClaim = false;
            }
        }

        /// <summary>
        /// Same merging pattern as StartClaim: it sets the need flag and starts a send loop only
        /// when none is running.
        /// </summary>
        private async void StartSendGameLaunchData()
        {
            if (_isDisposed)
            {
                return;
            }

            _isNeedSendGameLaunchDataAgain = true;
            if (!_isDuringSendGameLaunchData)
            {
                await Task.Run(() => SendGameLaunchData());
            }
        }

        /// <summary>
        /// For each running item, sends a start if none has succeeded yet, otherwise a heartbeat.
        /// It repeats while new triggers arrive and saves after each successful heartbeat. Items
        /// are live objects from _gameItems, updated through the array snapshot.
        /// </summary>
        private async void SendGameLaunchData()
        {
            lock (_lock)
            {
                if (_isDuringSendGameLaunchData)
                {
                    return;
                }
                _isDuringSendGameLaunchData = true;
            }

            while (_isNeedSendGameLaunchDataAgain)
            {
                GameLaunchItem[] gameItems;
                lock (_lock)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    gameItems = _gameItems.ToArray();
                    _isNeedSendGameLaunchDataAgain = false;
                }

                if (gameItems != null && gameItems.Length > 0)
                {
                    foreach (var item in gameItems)
                    {
                        if (!item.IsSendStartSuccessed)
                        {
                            try
                            {
                                // StartTime is stamped before the request and reset to MinValue if
                                // the request throws. IsSendStartSuccessed stays false, so the
                                // next pass sends the start again.
                                item.StartTime = DateTime.Now;
                                await _dealsService.SendGameLaunchDataAsync(item.Name, item.EntryID, item.GetPlatformString(), item.SessionID, true, false);

                                item.LastSendTime = DateTime.Now;
                                item.IsSendStartSuccessed = true;
                                LogService.Info($"Send game start success: {item}");
                            }
                            catch (Exception ex)
                            {
                                LogService.Error($"Send game start failed: {item}\r\n{ex}");
                                item.StartTime = DateTime.MinValue;
                            }
                        }
                        else
                        {
                            var isSendEndSuccessed = false;
                            // isIdle stays false here, so every heartbeat reports not idle, and a
                            // failed heartbeat sets IsPreviousIdleStateSendFailed to false.
                            var isIdle = false;
                            try
                            {
                                var sendingTime = DateTime.Now;
                                await _dealsService.SendGameLaunchDataAsync(item.Name, item.EntryID, item.GetPlatformString(), item.SessionID, false, isIdle);
                                // Marks the item as possibly earning once at least a minute has
                                // passed since its last successful send. For example, a last send
                                // at 10:00:00 and this send starting at 10:01:05 gives 65 s, so
                                // the flag is set.
                                if (sendingTime - item.LastSendTime >= TimeSpan.FromMinutes(1))
                                {
                                    item.MaybeEarnedZSilver = true;
                                }
                                item.LastSendTime = DateTime.Now;

                                // A successful heartbeat makes the item eligible for persistence
                                // and for ClaimAndResetSessionID.
                                item.IsSendEndSuccessed = true;
                                isSendEndSuccessed = true;
                                LogService.Info($"Send game end success: {item}, isIdle={isIdle}");
                            }
                            catch (Exception e)
                            {
                                item.IsPreviousIdleStateSendFailed = isIdle;
                                LogService.Error($"Send game end failed: {item}, isIdle={isIdle}\r\n{e}");
                            }

                            // Saves only after a successful heartbeat, because only items with
                            // IsSendEndSuccessed are persisted.
                            if (!_isDisposed && isSendEndSuccessed)
                            {
                                lock (_lock)
                                {
                                    SaveGameItemsAndClaimItems();
                                }
                            }
                        }

                        if (_isDisposed)
                        {
                            return;
                        }
                    }
                }
            }

            lock (_lock)
            {
                _isDuringSendGameLaunchData = false;
            }
        }

        /// <summary>
        /// Turns the reward on. Every running item gets a new SessionID and its send flags are
        /// cleared, so each game starts a fresh session under this reward; then the starts are
        /// sent. Runs from the start timer or synchronously from SetReward.
        /// </summary>
        private void StartTimerCallback(object state)
        {
            LogService.Info($"Reward start.");
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isRewardActived = true;
                foreach (var item in _gameItems)
                {
                    item.SessionID = Guid.NewGuid();
                    item.IsSendStartSuccessed = false;
                    item.IsSendEndSuccessed = false;
                }

                SaveGameItemsAndClaimItems();
                StartSendGameLaunchData();
            }
        }

        /// <summary>
        /// Turns the reward off. Running items whose start was reported are queued as game-end
        /// claims under the current reward id; the rest are dropped, and every record leaves
        /// _gameItems. A later SendGameEnd for such a game finds no record.
        /// </summary>
        private void EndTimerCallback(object state)
        {
            LogService.Info($"Reward end.");

            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isRewardActived = false;
                foreach (var item in _gameItems)
                {
                    if (item.IsSendStartSuccessed)
                    {
                        item.ExpectClaimTime = DateTime.Now;
                        item.IsClaimAsGameEnd = true;
                        item.RewardID = _rewardID;
                        _claimItems.Add(item);
                    }
                }
                _gameItems.Clear();

                SaveGameItemsAndClaimItems();
                StartClaim();
            }
        }

        /// <summary>
        /// Heartbeat tick that does nothing while the reward is inactive. Each active tick sends
        /// pending starts and heartbeats and also runs a claim pass, which retries failed items.
        /// </summary>
        private void RequestTimerCallback(object state)
        {
            if (_isDisposed)
            {
                return;
            }

            if (!_isRewardActived)
            {
                return;
            }

            StartSendGameLaunchData();
            StartClaim();
        }

        /// <summary>
        /// Recomputes the per-game labels and rates for the current time, then re-arms itself at
        /// the next window boundary. It publishes a change event only when a label was added,
        /// changed or removed.
        /// </summary>
        private void DoubleLabelTimerCallback(object state)
        {
            var now = DateTime.Now;

            bool isChanged = false;
            bool isInDoubleTime = false;
            lock (_lock)
            {
                // Double time needs a set double start that has been reached; a MinValue double
                // end keeps it open indefinitely.
                if (_doubleStartTime != DateTime.MinValue && now >= _doubleStartTime)
                {
                    if (_doubleEndTime == DateTime.MinValue || now < _doubleEndTime)
                    {
                        isInDoubleTime = true;
                    }
                }


                // Outside the reward window, or with no supported entries, all labels are cleared;
                // isChanged is true only if some label existed.
                if ((_startTime != DateTime.MinValue && now < _startTime) || 
                    (_endTime != DateTime.MinValue && now >= _endTime) ||
                    _supportedGameEntries.Count == 0)
                {
                    isChanged = _ptpGameInfos.Count > 0;
                    _ptpGameInfos.Clear();
                }
                else
                {
                    // Starts with every known id and removes each one still listed; whatever
                    // remains at the end belongs to games no longer supported.
                    var oldListIDs = _ptpGameInfos.Keys.ToList();
                    foreach (var paidGame in _supportedGameEntries)
                    {
                        foreach (var gameID in paidGame.GMSIDEx)
                        {
                            oldListIDs.Remove(gameID);

                            // Precedence is Double, then Featured, then Normal, and Double applies
                            // only in double time with a positive DoubleValue, which then becomes
                            // the rate. For example, a featured game with DoubleValue 3 gets
                            // Double at rate 3 inside the window and the featured rate outside it.
                            PtPGameFlags lastState = PtPGameFlags.Normal;
                            var lastRate = _normalMinutelyZSilverRate;
                            if (paidGame.IsFeatured)
                            {
                                lastState = PtPGameFlags.Featured;
                                lastRate = _featuredMinutelyZSilverRate;
                            }
                            if (isInDoubleTime && paidGame.DoubleValue > 0)
                            {
                                lastState = PtPGameFlags.Double;
                                lastRate = paidGame.DoubleValue;
                            }

                            // Existing info is updated in place and counts as a change only when
                            // its flag or rate differs. An id listed under two entries ends with
                            // the later entry's values.
                            if (_ptpGameInfos.ContainsKey(gameID))
                            {
                                var info = _ptpGameInfos[gameID];
                                if (info.Flag != lastState ||
                                    info.MinutelyZSilverRate != lastRate)
                                {
                                    info.Flag = lastState;
                                    info.MinutelyZSilverRate = lastRate;
                                    isChanged = true;
                                }
                            }
                            else
                            {
                                var info = new PtPGameInfo
                                {
                                    EntryID = gameID,
                                    Flag = lastState,
                                    MinutelyZSilverRate = lastRate,
                                };
                                _ptpGameInfos.Add(gameID, info);
                                isChanged = true;
                            }
                        }
                    }

                    if (oldListIDs.Count > 0)
                    {
                        foreach (var gameID in oldListIDs)
                        {
                            _ptpGameInfos.Remove(gameID);
                        }
                        isChanged = true;
                    }
                }

                // Wakes at the first upcoming boundary, checked in the order start, double start,
                // double end, end. The delay is capped at one hour and padded by 100 ms so the
                // timer lands just past the boundary. For example, an end 30 minutes away gives
                // 1,800,100 ms, while a start 3 hours away gives 3,600,000 ms and the timer simply
                // re-arms. With no upcoming boundary it passes -1 and stops.
                var intervalTime = 0;
                var maxHourInterval = 60 * 60 * 1000.0;
                if(_startTime != DateTime.MinValue && now < _startTime)
                {
                    intervalTime = (int)Math.Min(maxHourInterval, (_startTime - now).TotalMilliseconds + 100);
                }
                else if(_doubleStartTime != DateTime.MinValue && now < _doubleStartTime)
                {
                    intervalTime = (int)Math.Min(maxHourInterval, (_doubleStartTime - now).TotalMilliseconds + 100);
                }
                else if(_doubleEndTime != DateTime.MinValue && now < _doubleEndTime)
                {
                    intervalTime = (int)Math.Min(maxHourInterval, (_doubleEndTime - now).TotalMilliseconds + 100);
                }
                else if(_endTime != DateTime.MinValue && now < _endTime)
                {
                    intervalTime = (int)Math.Min(maxHourInterval, (_endTime - now).TotalMilliseconds + 100);
                }
                else
                {
                    intervalTime = -1;
                }

                _doubleLabelTimer.Change(intervalTime, -1);
            }

            LogService.Info("Publish DealsPaidGameLabelsChangedEvent.");
            // Published after the lock is released, with a null payload; subscribers read the
            // labels through GetDoubleLabelGames.
            if (isChanged)
            {
                EventService.GetEvent<DealsPaidGameLabelsChangedEvent>().Publish(null);
            }
        }


        /// <summary>
        /// Splits each running item that has a successful heartbeat. A clone keeps the old session
        /// and is queued for claim, while the live item gets a new SessionID with cleared send
        /// flags. The clone's NewSessionID points at that new session, which DoClaim uses to mark
        /// it started. Items without a successful heartbeat keep their session.
        /// </summary>
        private void ClaimAndResetSessionID()
        {
            LogService.Info($"Claim and reset sessionID for all data.");
            lock (_lock)
            {
                if (_isDisposed)
                {
                    return;
                }

                foreach (var item in _gameItems)
                {
                    if (item.IsSendEndSuccessed)
                    {
                        var claimItem = item.Clone();

                        item.SessionID = Guid.NewGuid();
                        item.IsSendStartSuccessed = false;
                        item.IsSendEndSuccessed = false;

                        claimItem.NewSessionID = item.SessionID;
                        claimItem.ExpectClaimTime = DateTime.Now;
                        claimItem.RewardID = _rewardID;
                        _claimItems.Add(claimItem);
                    }
                }

                SaveGameItemsAndClaimItems();
                StartClaim();
            }
        }

        /// <summary>
        /// Raised on a SystemEvents thread. A resume while the reward is active closes the
        /// pre-sleep sessions through ClaimAndResetSessionID.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            LogService.Info($"System power state changed: {e.Mode}");
            if (e.Mode == PowerModes.Resume && _isRewardActived)
            {
                ClaimAndResetSessionID();
            }
        }

        /// <summary>
        /// Called from SetReward under the lock. It iterates a copy so that items can be removed
        /// from _gameItems during the loop.
        /// </summary>
        private void RemoveNotSupportedGameItem()
        {
            if (_isDisposed)
            {
                return;
            }

            var items = _gameItems.ToArray();
            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (!_supportedGameEntries.Any(p => p.ContainsID(item.EntryID)))
                {
                    _gameItems.Remove(item);
                    LogService.Info($"Remove not supported game record:name={item.Name}, entryID={item.EntryID}");
                }
            }
        }

        /// <summary>
        /// Removes the first item with this session; the method returns right after RemoveAt, so
        /// the cached count never outruns the shrinking list.
        /// </summary>
        private void RemoveGameItemBySessionID(Guid sessionID)
        {
            var count = _gameItems.Count;
            for (var i = 0; i < count; i++)
            {
                if (_gameItems[i].SessionID == sessionID)
                {
                    _gameItems.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Same first-match removal as RemoveGameItemBySessionID, applied to the claim queue.
        /// </summary>
        private void RemoveCliamItemBySessionID(Guid sessionID)
        {
            var count = _claimItems.Count;
            for (var i = 0; i < count; i++)
            {
                if (_claimItems[i].SessionID == sessionID)
                {
                    _claimItems.RemoveAt(i);
                    return;
                }
            }
        }

        private void SaveGameItemsAndClaimItems()
        {
            // The previous run's items must be loaded before the Clear below; otherwise the first
            // save would erase them unread.
            EnsureLoadPreviousLifecycleData();

            var persistentData = GameLaunchCacheConfig.Instance;
            // The persisted list is rebuilt from scratch on every save from both in-memory lists,
            // each stored as a clone.
            persistentData.Items.Clear();

            foreach (var item in _claimItems)
            {
                // 只保存已结束的条目
                if (item.IsSendEndSuccessed)
                {
                    persistentData.Items.Add(item.Clone());
                }
            }

            foreach (var item in _gameItems)
            {
                // 只保存已结束的条目
                if (item.IsSendEndSuccessed)
                {
                    var claimItem = item.Clone();
                    // A running item is written as a ready claim item stamped with now and the
                    // current reward id, so the next run can claim it directly.
                    claimItem.ExpectClaimTime = DateTime.Now;
                    claimItem.RewardID = _rewardID;

                    persistentData.Items.Add(claimItem);
                }
            }

            persistentData.Save(false);
        }

        /// <summary>
        /// Runs once per instance; every cached item becomes a claim item marked IsPreviousAppRun,
        /// which DoClaim reports as a PreviousAppRun claim.
        /// </summary>
        private void EnsureLoadPreviousLifecycleData()
        {
            // Also reached from SaveGameItemsAndClaimItems, so any save loads the previous run's
            // items into the queue even when ClaimPreviousAppLifecycle has not run. They are then
            // claimed without a notification.
            if (_isLoadPreviousAppLifecycleData)
            {
                return;
            }

            var collection = GameLaunchCacheConfig.Instance.Items;
            foreach (var item in collection)
            {
                // The flag is set on the stored object itself before it is cloned, so both copies
                // carry it.
                item.IsPreviousAppRun = true;
                _claimItems.Add(item.Clone());
            }
            _isLoadPreviousAppLifecycleData = true;
        }
    }
}
