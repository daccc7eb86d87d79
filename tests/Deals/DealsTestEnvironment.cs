/*
 * Builds everything one deals test needs. Storage goes in a folder under a random app name and the
 * cached launch config is cleared. A local DealsServer serves a play-to-earn payload listing one
 * game, the Deals settings point at it, and a DealsService is built over FakeAccountService. Tests
 * read what the server accepted through Requests and poll for asynchronous effects with WaitFor.
 * Dispose undoes this in reverse order: service, server, storage flush, folder delete and cache
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.DealsServer;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Services.Deals;
using MelraZo.Tests.Start;
using Newtonsoft.Json.Linq;

namespace MelraZo.Tests.Deals
{
    /// <summary>
    /// A deals server stand-in on a free loopback port, MelraZo.Services.Deals's settings pointed at it, and storage in a fresh folder.
    /// The recorder's periodic heartbeat/claim timer stays off (interval 0): its claim loop reads AppConfig, which
    /// does not load under Mono (no WPF).
    /// </summary>
    internal sealed class DealsTestEnvironment : IDisposable
    {
        /// <summary>
        /// Random per process; the payload lists SupportedEntry as GmsGuid and ExtraEntry in its
        /// ExtraGuid array, and the recorder tests expect both to count as supported.
        /// </summary>
        public static readonly Guid SupportedEntry = Guid.NewGuid();
        public static readonly Guid ExtraEntry = Guid.NewGuid();

        /// <summary>
        /// serverKey defaults to the server's own ClientSigningKey; a test can pass a different
        /// key.
        /// </summary>
        public DealsTestEnvironment(string serverKey = MelraZo.DealsServer.DealsServer.ClientSigningKey)
        {
            StartTestLogger.EnsureInitialized();
            TestEventAggregator.EnsureInitialized();
            // A new GUID in the app name gives each environment its own storage folder, which
            // Dispose deletes.
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
            // Clears the cached GameLaunchCacheConfig so sessions loaded by an earlier test in the
            // process do not carry over.
            ResetCacheConfig();

            var data = new DealsServerData();
            // StartTime one hour back and EndTime two days ahead make the reward active at once;
            // both times go out as Unix seconds.
            data.PaidToPlay = new JObject
            {
                ["ZsilverId"] = 7,
                ["ZsilverUrl"] = "http://127.0.0.1/widget",
                ["ZsilverDashboardUrl"] = "http://127.0.0.1/dashboard",
                ["StartTime"] = ToUnix(DateTime.UtcNow.AddHours(-1)),
                ["EndTime"] = ToUnix(DateTime.UtcNow.AddDays(2)),
                ["NormalZsilver"] = 600,
                ["FeaturedZsilver"] = 1200,
                ["GameList"] = new JArray
                {
                    new JObject { ["GmsGuid"] = SupportedEntry.ToString("D"), ["ExtraGuid"] = new JArray(ExtraEntry.ToString("D")), ["isFeature"] = 0 },
                },
            };

            // The server URL and the Server setting are built from the same port, so the service's
            // requests reach this server.
            var port = FreePort();
            Server = new DealsServer.DealsServer(string.Format("http://127.0.0.1:{0}/", port), serverKey, data);
            Server.Start();

            SetSetting("Server", string.Format("http://127.0.0.1:{0}/", port));
            SetSetting("APIVersion", "1");
            // The settings are written before DealsService is built below, so anything it reads
            // when constructed already sees the local server.
            SetSetting("GameLaunchHeartbeatInvertal", 0);

            Account = new FakeAccountService();
            Service = new DealsService(Account);
        }

        public DealsServer.DealsServer Server { get; }

        public FakeAccountService Account { get; }

        public DealsService Service { get; }

        /// <summary>
        /// Returns the recorder owned by Service, so tests act on the same instance the service
        /// drives.
        /// </summary>
        public GameLaunchRecorder Recorder
        {
            get { return Service.GameLaunchRecorder; }
        }

        /// <summary>Requests of one route the server accepted, oldest first.</summary>
        public List<Dictionary<string, string>> Requests(string route)
        {
            // Holds a lock on Received while copying it with ToArray, so the returned list is a
            // snapshot that later requests do not change.
            lock (Server.Received)
            {
                // Received holds route and parameter pairs; filtering keeps their order, so index
                // 0 is the oldest request of the route.
                return Server.Received.ToArray().Where(p => p.Key == route).Select(p => p.Value).ToList();
            }
        }

        /// <summary>
        /// Polls every 20 ms until the condition holds; past the limit (10 s by default) it throws
        /// TimeoutException rather than returning, so a missed wait fails the test.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("Condition not met in time.");
                Thread.Sleep(20);
            }
        }

        /// <summary>GameLaunchCacheConfig loads GameLaunchCache.xml once per process; a test starts from the file again.</summary>
        public static void ResetCacheConfig()
        {
            // Sets the private static _instance to null so the next Instance access loads from the
            // file again; if that field were renamed, GetField would return null and this line
            // would throw NullReferenceException.
            typeof(GameLaunchCacheConfig).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            // Disposed in reverse order of creation: the service before the server it talks to.
            Service.Dispose();
            Server.Dispose();
            StorageService.FlushAllFile();
            // Only an IOException from the delete is ignored; any other exception still fails the
            // test.
            try { Directory.Delete(StorageService.GetFolderPath(StorageFolders.ApplicationData), true); } catch (IOException) { }
            // Clears the cache again so the next test does not reuse a config loaded from this
            // folder.
            ResetCacheConfig();
        }

        private static void SetSetting(string name, object value)
        {
            // Writes go to the Default instance of the Deals settings class, found by name in the
            // DealsService assembly; the values stay set for the rest of the process, so each
            // environment sets them again.
            var type = typeof(DealsService).Assembly.GetType("MelraZo.Services.Deals.Properties.Settings");
            var settings = (SettingsBase)type.GetProperty("Default").GetValue(null);
            settings[name] = value;
        }

        private static long ToUnix(DateTime utc)
        {
            // Whole seconds since the Unix epoch; the cast drops any fraction.
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once and
            // only the number is kept.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>A signed-in user for DealsService; the account members the deals service does not call are not needed.</summary>
    internal sealed class FakeAccountService : IAccountService
    {
        /// <summary>
        /// A public field, so a test can swap the user; GetCurrentUser returns whatever it holds.
        /// </summary>
        public User User = new User { ID = "42", Account = "player@example.test", Token = "token", AccessToken = "access" };

        public User GetCurrentUser() { return User; }
        /// <summary>
        /// This member and the others below, except Dispose, throw NotSupportedException, so a
        /// deals path that reaches one fails the test.
        /// </summary>
        public string GetServiceLanguage() { throw new NotSupportedException(); }
        public void SetServiceLanguage(string languageTag) { throw new NotSupportedException(); }
        public ThemeNames GetUITheme() { throw new NotSupportedException(); }
        public AccountServiceModes GetServiceMode() { throw new NotSupportedException(); }
        public Task LoginAsync(string account, string password, bool stayLoggedIn) { throw new NotSupportedException(); }
        public Task<bool> VerifyTos() { throw new NotSupportedException(); }
        public Task LogoutAsync() { throw new NotSupportedException(); }
        public Task RefreshTokenAsync() { throw new NotSupportedException(); }
        public void StartCountDAU() { throw new NotSupportedException(); }
        public void StopCountDAU() { throw new NotSupportedException(); }
        public Task CreateNewAccountAsync(string account, string password) { throw new NotSupportedException(); }
        public Task ModifyUserProfileAsync(UserProfile userInfo) { throw new NotSupportedException(); }
        public Task ModifyPasswordAsync(string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public Task SetUIThemeAsync(ThemeNames theme) { throw new NotSupportedException(); }
        public Task<List<UserSettingHeader>> GetUserSettingHeadersAsync(string folder) { throw new NotSupportedException(); }
        public Task<UserSettingHeader> GetUserSettingHeaderAsync(string folder, string name, UserSettingSources source) { throw new NotSupportedException(); }
        public Task<UserSetting> GetUserSettingAsync(UserSettingHeader header) { throw new NotSupportedException(); }
        public Task<UserSetting> GetUserSettingAsync(string folder, string name) { throw new NotSupportedException(); }
        public Task<UserSetting> GetUserSettingAsync(string folder, string name, UserSettingSources source) { throw new NotSupportedException(); }
        public Task<bool> SetUserSettingAsync(UserSetting setting, UserSettingSavePolicies savePolicy) { throw new NotSupportedException(); }
        public Task<bool> SetUserSettingAsync(UserSetting setting) { throw new NotSupportedException(); }
        public Task CancelSyncUserSettingAsync() { throw new NotSupportedException(); }
        public Task<bool> SyncUserSettingAsync(IEnumerable<string> folders, UserSettingSources conflictPolicy) { throw new NotSupportedException(); }
        public Task<bool> SyncUserSettingAsync(string folder) { throw new NotSupportedException(); }
        public Task<bool> SyncUserSettingAsync() { throw new NotSupportedException(); }
        public Task SendUserFeedbackAsync(UserFeedback feedback) { throw new NotSupportedException(); }
        /// <summary>
        /// Dispose does nothing, unlike the other members, so disposing the account does not throw.
        /// </summary>
        public void Dispose() { }
    }
}
