/*
 * These tests drive the deals service through a DealsTestEnvironment, which pairs it with a deals
 * server on loopback, an account whose user can be cleared, and a log of the requests the server
 * handled per method. Each test builds its own environment in a using block, so the server is
 * disposed even when an assertion throws. The tests cover request signing and the server clock, a
 * settings round trip, exchange rates reloaded on a second login, a failed initialize, the
 * platform sync lifecycle, title search, the heartbeat cache and reward claims. The
 * "StorageService" collection makes xUnit run these tests one after another with the other tests
 * in that collection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelraZo.DealsServer;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Modes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelraZo.Tests.Deals
{
    /// <summary>
    /// MelraZo.Services.Deals DealsService against the deals server stand-in on loopback.
    /// </summary>
    [Collection("StorageService")]
    public class DealsServiceTests
    {
        [Fact]
        public async Task SignedRequestIsAcceptedAndSetsTheServerTime()
        {
            using (var env = new DealsTestEnvironment())
            {
                var serverTime = await env.Service.GetServerTimeAsync();

                // Both clocks are on this machine, so the one-minute window only allows for
                // request latency. A local/UTC mix-up would fail here as a whole-hour gap.
                Assert.True(Math.Abs((serverTime - DateTime.UtcNow).TotalMinutes) < 1);
                // Later requests carry the server-based "time" the server checks.
                await env.Service.GetUserSettingsAsync();
                // Requests returns the parameters the server logged for that method. Single also
                // fails if the settings read reached the server more or less than once.
                Assert.True(env.Requests("getUserSetting").Single().ContainsKey("time"));
            }
        }

        [Fact]
        public async Task WrongSignatureIsRefused()
        {
            // The server checks signatures with a key the client does not have, so every signed
            // request fails verification.
            using (var env = new DealsTestEnvironment(serverKey: "another key"))
            {
                var ex = await Assert.ThrowsAsync<DealsServerException>(() => env.Service.GetUserSettingsAsync());

                // Inside MelraZo.Tests.Deals the bare name DealsServer resolves to the
                // MelraZo.DealsServer namespace before any using directive is tried, so the class
                // must be qualified twice.
                Assert.Equal(DealsServer.DealsServer.CodeInvalidSignature, ex.Code);
                // The refused request is not in the method's log: the server rejects it before the
                // method runs.
                Assert.Empty(env.Requests("getUserSetting"));
            }
        }

        [Fact]
        public async Task InitializeLogsInAndUserSettingsRoundTrip()
        {
            using (var env = new DealsTestEnvironment())
            {
                await env.Service.InitializeAsync();
                // The test expects the status to change once the awaited initialize completes.
                Assert.Equal(DealsServiceStatuses.Initialized, env.Service.Status);

                var settings = await env.Service.GetUserSettingsAsync();
                settings.IsSubscribeWishlistNotification = true;
                settings.IsSubscribeWishlistNotificationDiscount = false;
                settings.IsSubscribeWishlistNotificationPromotion = true;
                settings.IsSubscribeWishlistNotificationGameReleased = false;
                settings.IsWishlistNotificationSendInstantly = false;
                settings.IsSubscribeNewsletter = true;
                settings.WishlistPrivacy = WishlistPrivacies.Public;
                await env.Service.SetUserSettingsAsync(settings);
                // The cached CurrentUserSettings already holds the saved values, with no fresh
                // read in between.
                Assert.False(env.Service.CurrentUserSettings.IsSubscribeWishlistNotificationDiscount);
                Assert.False(env.Service.CurrentUserSettings.IsWishlistNotificationSendInstantly);

                // The values are read again from the server to prove they were stored there, not
                // only cached. Each flag was given a value different from its neighbours, so two
                // swapped fields would fail.
                var read = await env.Service.GetUserSettingsAsync();
                Assert.True(read.IsSubscribeWishlistNotification);
                Assert.False(read.IsSubscribeWishlistNotificationDiscount);
                Assert.True(read.IsSubscribeWishlistNotificationPromotion);
                Assert.False(read.IsSubscribeWishlistNotificationGameReleased);
                Assert.False(read.IsWishlistNotificationSendInstantly);
                Assert.True(read.IsSubscribeNewsletter);
                Assert.Equal(WishlistPrivacies.Public, read.WishlistPrivacy);
            }
        }

        [Fact]
        public async Task ASecondLoginReplacesTheExchangeRates()
        {
            using (var env = new DealsTestEnvironment())
            {
                // The shape is one entry per source currency with a list of target rates. Here USD
                // to EUR is 0.92.
                env.Server.Data.ExchangeRates = JArray.Parse("[{\"Currency\":\"USD\",\"ExchangeRateList\":[{\"Currency\":\"EUR\",\"Rate\":0.92}]}]");
                await env.Service.InitializeAsync();
                Assert.Equal(0.92, env.Service.GetExchangeRate("USD", "EUR"));

                env.Server.Data.ExchangeRates = JArray.Parse("[{\"Currency\":\"USD\",\"ExchangeRateList\":[{\"Currency\":\"EUR\",\"Rate\":0.85}]}]");
                // The rates are reloaded by an uninitialize followed by a second initialize. The
                // expected 0.85 shows that the second login replaces the cached 0.92 and does not
                // keep it.
                env.Service.Uninitialize();
                await env.Service.InitializeAsync();
                Assert.Equal(0.85, env.Service.GetExchangeRate("USD", "EUR"));
            }
        }

        [Fact]
        public async Task InitializeWithoutUserFailsAndLeavesServiceUninitialized()
        {
            using (var env = new DealsTestEnvironment())
            {
                // Without a user there is nobody to log in to the deals server.
                env.Account.User = null;

                // xUnit's ThrowsAsync matches the exact type, so the service must throw a plain
                // Exception, not a subclass.
                await Assert.ThrowsAsync<Exception>(() => env.Service.InitializeAsync());
                // A failed initialize must not leave a partly initialized status behind.
                Assert.Equal(DealsServiceStatuses.None, env.Service.Status);
            }
        }

        [Fact]
        public async Task WishlistSyncIsAddedSwitchedAndRemoved()
        {
            using (var env = new DealsTestEnvironment())
            {
                // Connecting Steam with an account id should turn on both wishlist and games sync
                // and run a wishlist sync that succeeds.
                await env.Service.ConnectToPlatformAsync(GamePlatforms.Steam, "76561190000000000");

                var steam = (await env.Service.GetPlatformSyncSettingsAsync()).Single();
                Assert.Equal(GamePlatforms.Steam, steam.Platform);
                Assert.True(steam.IsSyncWishlist);
                Assert.True(steam.IsSyncGames);
                Assert.Equal(PlatformSyncStatuses.Success, (await env.Service.GetPlatformSyncWishlistProgressAsync(GamePlatforms.Steam)).Status);
                Assert.Equal(GamePlatforms.Steam, (await env.Service.GetPlatformSyncWishlistResultsAsync()).Single().Platform);

                await env.Service.SetPlatformIsSyncWishlistAsync(GamePlatforms.Steam, false);
                await env.Service.SetPlatformIsSyncGamesAsync(GamePlatforms.Steam, false);
                steam = (await env.Service.GetPlatformSyncSettingsAsync()).Single();
                Assert.False(steam.IsSyncWishlist);
                Assert.False(steam.IsSyncGames);

                // Disconnecting removes the platform's entry entirely, not just its sync flags.
                await env.Service.DisconnectFromPlatformAsync(GamePlatforms.Steam);
                Assert.Empty(await env.Service.GetPlatformSyncSettingsAsync());
            }
        }

        [Fact]
        public async Task SearchFindsTheGamesWhoseTitleHoldsAKeyWithASpace()
        {
            using (var env = new DealsTestEnvironment())
            {
                env.Server.Data.Games.Add(new JObject { ["ItemId"] = 1, ["ItemTitle"] = "Half Life" });
                env.Server.Data.Games.Add(new JObject { ["ItemId"] = 2, ["ItemTitle"] = "Half Moon" });

                // The key is lower case and contains a space. "Half Moon" shares the word "Half"
                // but must not match, so the whole key is matched case-insensitively against the
                // title, not word by word.
                var games = await env.Service.GetGamesAsync("half life", 0, 10);

                Assert.Equal("Half Life", games.Single().Name);
            }
        }

        [Fact]
        public async Task HeartbeatReturnsPlayToEarnListAndCachesIt()
        {
            using (var env = new DealsTestEnvironment())
            {
                var info = await env.Service.SendHeartbeatAsync();

                // The ID 7 and the rate 600 are the heartbeat answer the environment's server
                // returns.
                Assert.Equal(7, info.ID);
                // Same checks for reference identity: the service returns the exact object it
                // cached from the heartbeat, not a copy.
                Assert.Same(info, env.Service.GetGameLaunchReward());
                Assert.True(info.SupportedGameEntries.Single().ContainsID(DealsTestEnvironment.ExtraEntry));
                Assert.Equal(600, info.MinutelyZSilverRate);
                // The server's reward window must enclose the current local time.
                Assert.True(info.StartTime < DateTime.Now && info.EndTime > DateTime.Now);
            }
        }

        [Fact]
        public async Task ClaimIsAcceptedOnceAndASecondClaimCountsAsSettled()
        {
            using (var env = new DealsTestEnvironment())
            {
                var session = Guid.NewGuid();
                // The launch is reported first so that the server knows the session when the claim
                // arrives.
                await env.Service.SendGameLaunchDataAsync("Game", DealsTestEnvironment.SupportedEntry, "steam", session, true, false);

                await env.Service.ClaimGameLaunchRewardAsync(7, session, null, true);
                // A repeated claim for the same reward and session does not throw; it is expected
                // to return a Total of 0.
                var second = await env.Service.ClaimGameLaunchRewardAsync(7, session, null, true);

                Assert.Equal(0, second.Total);
                // Reward ID 8 is not the one the heartbeat offers, so the server refuses it with
                // its own error code.
                var ex = await Assert.ThrowsAsync<DealsServerException>(() => env.Service.ClaimGameLaunchRewardAsync(8, session, null, true));
                Assert.Equal(DealsServer.DealsServer.CodeUnknownReward, ex.Code);
            }
        }
    }
}
