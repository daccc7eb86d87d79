// Stand-in for the deals web API server: the data it holds (catalogue, play-to-earn campaign, exchange rates, and what each user set).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelraZo.DealsServer
{
    /// <summary>
    /// What the server serves. Games, categories, campaign and rates use the JSON shapes the client reads;
    /// a game may also carry "ParentId" (DLC of that ItemId) and "CategoryIds" ([int]).
    /// </summary>
    public class DealsServerData
    {
        public List<JObject> Games { get; } = new List<JObject>();
        public List<JObject> Categories { get; } = new List<JObject>();
        /// <summary>The play-to-earn campaign (ZsilverId, StartTime/EndTime as Unix seconds UTC, NormalZsilver, FeaturedZsilver, GameList...); null = none.</summary>
        public JObject PaidToPlay { get; set; }
        public JArray ExchangeRates { get; set; } = new JArray();
        /// <summary>zSilver a user can earn per server day; 0 = no limit.</summary>
        public int DailyZSilverLimit { get; set; }

        internal Dictionary<string, UserState> Users { get; } = new Dictionary<string, UserState>();

        public static DealsServerData Load(string path)
        {
            var data = new DealsServerData();
            var jObj = JObject.Parse(File.ReadAllText(path));
            foreach (var g in (jObj["Games"] as JArray) ?? new JArray()) data.Games.Add((JObject)g);
            foreach (var c in (jObj["Categories"] as JArray) ?? new JArray()) data.Categories.Add((JObject)c);
            data.PaidToPlay = jObj["PaidToPlay"] as JObject;
            data.ExchangeRates = (jObj["ExchangeRates"] as JArray) ?? new JArray();
            data.DailyZSilverLimit = (int?)jObj["DailyZSilverLimit"] ?? 0;
            return data;
        }

        internal UserState GetUser(string userID)
        {
            UserState user;
            if (!Users.TryGetValue(userID ?? string.Empty, out user))
            {
                user = new UserState();
                Users.Add(userID ?? string.Empty, user);
            }
            return user;
        }
    }

    internal class UserState
    {
        /// <summary>The user's settings under the names getUserSetting answers with.</summary>
        public JObject Settings = new JObject
        {
            ["Notice"] = 0,
            ["DisablePriceDropped"] = 0,
            ["DisableLastChance"] = 0,
            ["DisableWaitOver"] = 0,
            ["ReceiveTime"] = 0,
            ["Newsletter"] = 0,
            ["SyncCortexGames"] = 0,
            ["WishlistPolicy"] = 0,
            ["Location"] = "us",
            ["Language"] = "en",
            ["Currency"] = "USD",
        };
        /// <summary>Connected platforms by distributor name (lower case).</summary>
        public Dictionary<string, PlatformState> Platforms = new Dictionary<string, PlatformState>();
        public HashSet<long> Owned = new HashSet<long>();
        public HashSet<long> Interesting = new HashSet<long>();
        public Dictionary<string, PlaySession> Sessions = new Dictionary<string, PlaySession>(StringComparer.OrdinalIgnoreCase);
        public List<JObject> Rewards = new List<JObject>();
        public Dictionary<DateTime, int> EarnedByDay = new Dictionary<DateTime, int>();
    }

    internal class PlatformState
    {
        public string UserOpenId;
        public int WishlistStatus = 1;
        public int GamesStatus = 1;
        public int SyncStatus;
    }

    internal class PlaySession
    {
        public string GmsGuid;
        /// <summary>signTime of the start report and of each heartbeat, with its idle flag.</summary>
        public List<KeyValuePair<long, bool>> Beats = new List<KeyValuePair<long, bool>>();
        public bool Claimed;
    }
}
