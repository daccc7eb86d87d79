/*
 * Drives GameLaunchRecorder through DealsService against the local server from
 * DealsTestEnvironment. The tests check which entries become supported, which
 * setCortexPlayGameTime requests game starts produce, when a session counts as earning, and what
 * happens to short sessions and to sessions saved by an earlier run. Private members, the module's
 * heartbeat callback and the recorder's _gameItems, are reached by reflection, so renaming them
 * breaks these tests. The last three tests check GameLaunchItem's time rules alone, without a
 * server. Sharing the StorageService collection keeps these tests from running in parallel with
 * others that change the storage app name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Services.Deals;
using Xunit;
using GamePlatforms = MelraZo.Interfaces.Games.Models.GamePlatforms;

namespace MelraZo.Tests.Deals
{
    /// <summary>
    /// MelraZo.Services.Deals GameLaunchRecorder (play-to-earn sessions) with the deals server stand-in.
    /// Not covered here: the claim loop (DoClaim: game-end claim, retry, split on resume), which reads
    /// MelraZo.Common AppConfig; AppConfig has a WPF-typed field and does not load under Mono.
    /// </summary>
    [Collection("StorageService")]
    public class GameLaunchRecorderTests
    {
        [Fact]
        public async Task ModuleHeartbeatHandsThePlayToEarnListToTheRecorder()
        {
            using (var env = new DealsTestEnvironment())
            {
                // Before any heartbeat the recorder holds no reward, so even the listed entry is
                // unsupported.
                Assert.False(env.Recorder.IsSupportedReward(DealsTestEnvironment.SupportedEntry));

                var module = new DealsServiceModule(env.Service, env.Account);
                // The private callback takes one argument, passed as null; its Task is awaited so
                // the reward is set before the asserts.
                var heartbeat = typeof(DealsServiceModule).GetMethod("HeartbeatTimerCallbackInner", BindingFlags.NonPublic | BindingFlags.Instance);
                await (Task)heartbeat.Invoke(module, new object[] { null });

                Assert.True(env.Recorder.IsSupportedReward(DealsTestEnvironment.SupportedEntry));
                // The entry listed under ExtraGuid counts as supported too, not only the one under
                // GmsGuid.
                Assert.True(env.Recorder.IsSupportedReward(DealsTestEnvironment.ExtraEntry));
                Assert.False(env.Recorder.IsSupportedReward(Guid.NewGuid()));
            }
        }

        [Fact]
        public void RewardThatStartsLaterBecomesActiveWhenItsStartTimeComes()
        {
            using (var env = new DealsTestEnvironment())
            {
                // StartTime is one second ahead, so right after SetReward the reward is held but
                // not yet active.
                var reward = new PaidToPlayInfo { ID = 7, StartTime = DateTime.Now.AddSeconds(1), EndTime = DateTime.Now.AddDays(1) };
                var game = new PaidGame();
                game.GMSIDEx.Add(DealsTestEnvironment.SupportedEntry);
                reward.SupportedGameEntries.Add(game);

                env.Recorder.SetReward(reward);
                Assert.False(env.Recorder.IsSupportedReward(DealsTestEnvironment.SupportedEntry));

                // The start timer, not the next 15-minute heartbeat, activates it.
                DealsTestEnvironment.WaitFor(() => env.Recorder.IsSupportedReward(DealsTestEnvironment.SupportedEntry), 5000);
            }
        }

        [Fact]
        public async Task StartOfASupportedGameIsReportedAndAnotherStartSendsItsHeartbeat()
        {
            using (var env = new DealsTestEnvironment())
            {
                // The heartbeat reply carries the reward payload; passing it to SetReward makes
                // SupportedEntry and ExtraEntry supported.
                env.Recorder.SetReward(await env.Service.SendHeartbeatAsync());

                // This entry is unlisted; the wait for exactly one request below shows it sent
                // nothing.
                env.Recorder.SendGameStart("Other", GamePlatforms.Steam, Guid.NewGuid());
                env.Recorder.SendGameStart("Game", GamePlatforms.Steam, DealsTestEnvironment.SupportedEntry);
                DealsTestEnvironment.WaitFor(() => env.Requests("setCortexPlayGameTime").Count == 1);
                var start = env.Requests("setCortexPlayGameTime").Single();
                // serviceType 1 marks a start; the 2 looked for below marks a heartbeat for a live
                // session.
                Assert.Equal("1", start["serviceType"]);
                Assert.Equal(DealsTestEnvironment.SupportedEntry.ToString("D"), start["gmsGuid"]);
                // The Steam platform is sent in lower case.
                Assert.Equal("steam", start["platform"]);

                // The next pass over live sessions (here: the start of a second game) heartbeats the first.
                env.Recorder.SendGameStart("Game (alt exe)", GamePlatforms.Direct, DealsTestEnvironment.ExtraEntry);
                DealsTestEnvironment.WaitFor(() => env.Requests("setCortexPlayGameTime").Count == 3);
                var requests = env.Requests("setCortexPlayGameTime");
                // Single proves there is exactly one heartbeat among the three requests; its guid
                // equals the first start's, which ties a heartbeat to its session.
                var heartbeat = requests.Single(p => p["serviceType"] == "2");
                Assert.Equal(start["guid"], heartbeat["guid"]);
                var secondStart = requests.Last(p => p["serviceType"] == "1");
                Assert.Equal(DealsTestEnvironment.ExtraEntry.ToString("D"), secondStart["gmsGuid"]);
                // A Direct launch sends no platform key at all.
                Assert.False(secondStart.ContainsKey("platform"));
            }
        }

        [Fact]
        public async Task HeartbeatOneIntervalAfterThePreviousLessItsRequestTimeMarksTheSessionEarning()
        {
            // The interval the program runs with (MelraZo App.config, next to the tests) and MelraZo.Services.Deals's default.
            var config = XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(GameLaunchRecorderTests).Assembly.Location), "Start", "MelraZo.exe.config"));
            // Reads the interval from MelraZo.exe.config under Start next to the test assembly;
            // the int cast throws if the value is missing or not a number.
            var interval = (int)config.Descendants("setting").Single(p => (string)p.Attribute("name") == "GameLaunchHeartbeatInvertal").Element("value");
            var setting = typeof(DealsService).Assembly.GetType("MelraZo.Services.Deals.Properties.Settings").GetProperty("GameLaunchHeartbeatInvertal");
            // Ties the app's configured interval to the Deals settings default, so a change to one
            // without the other fails here.
            Assert.Equal(interval.ToString(), setting.GetCustomAttribute<DefaultSettingValueAttribute>().Value);

            using (var env = new DealsTestEnvironment())
            {
                env.Recorder.SetReward(await env.Service.SendHeartbeatAsync());
                env.Recorder.SendGameStart("Game", GamePlatforms.Steam, DealsTestEnvironment.SupportedEntry);
                // The single item in the private _gameItems is the session just started; it is
                // read so LastSendTime can be set directly.
                var items = (List<GameLaunchItem>)typeof(GameLaunchRecorder).GetField("_gameItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(env.Recorder);
                var item = items.Single();
                // Waits for the start request to succeed, so the next pass sends a heartbeat for a
                // started session.
                DealsTestEnvironment.WaitFor(() => item.IsSendStartSuccessed);

                // The previous request ended one second after its tick; the next tick comes one interval after that tick.
                item.LastSendTime = DateTime.Now.AddSeconds(1 - interval);
                // LastSendTime is now interval minus one seconds back; with an interval of 900 the
                // last send was 899 seconds ago. This second start triggers the pass that
                // heartbeats the first session.
                env.Recorder.SendGameStart("Game (alt exe)", GamePlatforms.Direct, DealsTestEnvironment.ExtraEntry);
                // Three requests: the two starts and the heartbeat for the first session.
                DealsTestEnvironment.WaitFor(() => env.Requests("setCortexPlayGameTime").Count == 3);

                Assert.True(item.MaybeEarnedZSilver);
            }
        }

        [Fact]
        public async Task GameEndedWithinAMinuteIsDroppedWithoutClaim()
        {
            using (var env = new DealsTestEnvironment())
            {
                env.Recorder.SetReward(await env.Service.SendHeartbeatAsync());
                env.Recorder.SendGameStart("Game", GamePlatforms.Steam, DealsTestEnvironment.SupportedEntry);
                DealsTestEnvironment.WaitFor(() => env.Requests("setCortexPlayGameTime").Count == 1);

                // A session that has only just started is in no claim stage yet.
                Assert.False(env.Recorder.IsPreClaimOrDuringClaimOrClaimed(DealsTestEnvironment.SupportedEntry));
                // The game ends well within a minute of its start, the threshold
                // LaunchCanBeClaimedAfterOneMinute checks.
                env.Recorder.SendGameEnd(DealsTestEnvironment.SupportedEntry);

                // The dropped session leaves the entry in the CanNot claim state.
                Assert.Equal(GameClaimStates.CanNot, env.Recorder.GetGameClaimState(DealsTestEnvironment.SupportedEntry));
                // A new launch is a new session.
                env.Recorder.SendGameStart("Game", GamePlatforms.Steam, DealsTestEnvironment.SupportedEntry);
                DealsTestEnvironment.WaitFor(() => env.Requests("setCortexPlayGameTime").Count == 2);
                var starts = env.Requests("setCortexPlayGameTime");
                // Different guids show the ended session was not resumed.
                Assert.NotEqual(starts[0]["guid"], starts[1]["guid"]);
                // The server never accepted a claimNewPlayGameTime request.
                Assert.Empty(env.Requests("claimNewPlayGameTime"));
            }
        }

        [Fact]
        public async Task SessionsSavedByThePreviousRunAreReloadedAsPendingClaims()
        {
            using (var env = new DealsTestEnvironment())
            {
                // The session looks as an earlier run would leave it: start and end both sent,
                // possibly earned, and its expected claim time a minute past.
                var saved = new GameLaunchItem
                {
                    RewardID = 7,
                    Name = "Game",
                    Platform = GamePlatforms.Steam,
                    EntryID = DealsTestEnvironment.SupportedEntry,
                    SessionID = Guid.NewGuid(),
                    StartTime = DateTime.Now.AddMinutes(-30),
                    ExpectClaimTime = DateTime.Now.AddMinutes(-1),
                    LastSendTime = DateTime.Now.AddMinutes(-2),
                    MaybeEarnedZSilver = true,
                    IsSendStartSuccessed = true,
                    IsSendEndSuccessed = true,
                };
                // Saved through the shared instance, after which the cached instance is cleared so
                // the recorder has to load the session from the file.
                GameLaunchCacheConfig.Instance.Items.Add(saved);
                GameLaunchCacheConfig.Instance.Save(true);
                DealsTestEnvironment.ResetCacheConfig();

                // Activating the reward saves the live sessions, which first takes in the previous run's.
                env.Recorder.SetReward(await env.Service.SendHeartbeatAsync());

                // The test expects the reloaded session, marked as possibly earned with a past
                // ExpectClaimTime, to report Claiming.
                Assert.Equal(GameClaimStates.Claiming, env.Recorder.GetGameClaimState(DealsTestEnvironment.SupportedEntry));
                Assert.True(env.Recorder.IsPreClaimOrDuringClaimOrClaimed(DealsTestEnvironment.SupportedEntry));
                // Clears the cache again so Instance reads what the recorder wrote to the file,
                // not the object already in memory.
                DealsTestEnvironment.ResetCacheConfig();
                var reloaded = GameLaunchCacheConfig.Instance.Items.Single();
                Assert.Equal(saved.SessionID, reloaded.SessionID);
                Assert.Equal(GamePlatforms.Steam, reloaded.Platform);
                // The file keeps StartTime only to whole seconds, so the sub-second ticks are cut
                // from the saved value before comparing.
                Assert.Equal(saved.StartTime.AddTicks(-(saved.StartTime.Ticks % TimeSpan.TicksPerSecond)), reloaded.StartTime);
                Assert.True(reloaded.MaybeEarnedZSilver && reloaded.IsSendEndSuccessed);
            }
        }

        [Fact]
        public void LaunchCanBeClaimedAfterOneMinute()
        {
            // 61 seconds, one more than a minute, keeps the check clear of the boundary.
            var item = new GameLaunchItem { StartTime = DateTime.Now.AddSeconds(-61) };
            Assert.True(item.IsLaunchTimeCanClaim());
            // An item with no StartTime set cannot be claimed.
            Assert.False(new GameLaunchItem().IsLaunchTimeCanClaim());
        }

        /// <summary>
        /// Row one is not marked and last sent 30 s ago, under a minute, so it does not earn. Row
        /// two was sent only 1 s ago but is marked, so the mark alone makes it earn.
        /// </summary>
        [Theory]
        [InlineData(false, -30, false)]
        [InlineData(true, -1, true)]
        public void SessionEarnsAfterAMinuteSinceLastSendOrWhenMarked(bool maybeEarned, int lastSendSecondsAgo, bool earns)
        {
            var item = new GameLaunchItem { MaybeEarnedZSilver = maybeEarned, LastSendTime = DateTime.Now.AddSeconds(lastSendSecondsAgo) };
            Assert.Equal(earns, item.ShouldEarnZSilver());
        }

        [Fact]
        public void ClaimExpiresAfter48Hours()
        {
            // Set exactly 48 hours back; a few ticks more have passed by the time of the check, so
            // this shows expiry just past 48 hours.
            var item = new GameLaunchItem { ExpectClaimTime = DateTime.Now.AddHours(-48) };
            Assert.True(item.IsClaimTimeExpired());
        }
    }
}
