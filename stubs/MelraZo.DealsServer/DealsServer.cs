// Stand-in for the deals web API server that MelraZo.Services.Deals DealsService calls (GET <server>?r=api_{version}/{route}&...).
// Every request must carry the HMAC-SHA256 "Authorization" header computed the way the client computes it
// (keys sorted with OrderBy, "k=v&k=v" of the unencoded values); answers come from DealsServerData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MelraZo.DealsServer
{
    public class DealsServer : IDisposable
    {
        /// <summary>The key the client (MelraZo.Services.Deals DealsService.CreateRequest) signs its requests with.</summary>
        public const string ClientSigningKey = "<HMAC_KEY>";

        public const int CodeOK = 1;
        public const int CodeAlreadyClaimed = -7;
        public const int CodeUnknownSession = -2;
        public const int CodeUnknownReward = -3;
        public const int CodeGameNotSupported = -4;
        public const int CodeBadParameter = -5;
        public const int CodeInvalidSignature = 10001;
        public const int CodeInvalidTime = 10005;

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly string _key;
        private Thread _thread;
        private int _nextRewardID = 1;

        public DealsServer(string prefix, string key, DealsServerData data)
        {
            _prefix = prefix;
            _key = key;
            Data = data ?? new DealsServerData();
            _listener.Prefixes.Add(prefix);
        }

        public DealsServerData Data { get; }

        /// <summary>Route version the server serves ("r=api_{ApiVersion}/...").</summary>
        public string ApiVersion { get; set; } = "1";

        /// <summary>Largest accepted difference between the request's "time" and the server clock, in seconds.</summary>
        public int AllowedTimeSkewSeconds { get; set; } = 600;

        /// <summary>Requests the server answered, in order: route and parameters (lock it to read while the server runs).</summary>
        public List<KeyValuePair<string, Dictionary<string, string>>> Received { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "DealsServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject answer;
            try
            {
                var pars = ParseQuery(context.Request.RawUrl);
                var route = GetRoute(pars);
                if (route == null)
                {
                    status = 404;
                    answer = new JObject { ["description"] = "Unknown route." };
                }
                else if (!string.Equals(Sign(pars), context.Request.Headers["Authorization"], StringComparison.Ordinal))
                {
                    answer = Code(CodeInvalidSignature);
                }
                // getServerTime is how the client recovers from 10005 (TryFixServerError), so its own "time" is not checked.
                else if (route != "getServerTime" && pars.ContainsKey("time") && Math.Abs(ParseLong(pars["time"]) - NowSeconds()) > AllowedTimeSkewSeconds)
                {
                    answer = Code(CodeInvalidTime);
                }
                else
                {
                    var userID = context.Request.Headers["UserID"] ?? string.Empty;
                    lock (Received)
                    {
                        Received.Add(new KeyValuePair<string, Dictionary<string, string>>(route, pars));
                        answer = Answer(route, pars, Data.GetUser(userID), ref status);
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new JObject { ["description"] = ex.Message };
            }

            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>Query of the raw URL, each value unescaped once (what the client signed).</summary>
        private static Dictionary<string, string> ParseQuery(string rawUrl)
        {
            var pars = new Dictionary<string, string>();
            var index = rawUrl.IndexOf('?');
            if (index < 0) return pars;
            foreach (var part in rawUrl.Substring(index + 1).Split('&'))
            {
                if (part.Length == 0) continue;
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                var value = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1));
                pars[key] = value;
            }
            return pars;
        }

        private string GetRoute(Dictionary<string, string> pars)
        {
            string r;
            var head = "api_" + ApiVersion + "/";
            if (!pars.TryGetValue("r", out r) || !r.StartsWith(head, StringComparison.Ordinal)) return null;
            var route = r.Substring(head.Length);
            return Routes.Contains(route) ? route : null;
        }

        private static readonly HashSet<string> Routes = new HashSet<string>
        {
            "getServerTime", "ixtelinAccount", "getUserSetting", "setUserSetting", "setUserLastLanguage",
            "importWishlist", "disableImportWishlist", "getImportWishlistConnectStatus", "setImportWishlistStatus",
            "getImportWishlistStatus", "getImportWishlistResult", "getGameInfoByTitle", "getGameDlcById",
            "getAllUserOwnedGames", "recommendMarkItem", "getAllGames", "getRecommendList", "getCategory",
            "getGameCategoryList", "setNewUserCortexSign", "setCortexStreamingSign", "setCortexPlayGameTime",
            "claimNewPlayGameTime", "getNewUserZsilver",
        };

        /// <summary>Lower-case hex HMAC-SHA256 over "k=v&amp;k=v" of the parameters ordered by key.</summary>
        private string Sign(Dictionary<string, string> pars)
        {
            var text = string.Join("&", pars.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
            var sb = new StringBuilder();
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_key)))
            {
                foreach (var b in hmac.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        private JObject Answer(string route, Dictionary<string, string> p, UserState user, ref int status)
        {
            switch (route)
            {
                case "getServerTime":
                    return Ok(new JObject { ["ServerTime"] = NowSeconds() });

                case "ixtelinAccount":
                    {
                        var answer = Ok(new JObject { ["ServerTime"] = NowSeconds(), ["ExchangeRateList"] = Data.ExchangeRates.DeepClone() });
                        answer.Merge(user.Settings);
                        return answer;
                    }

                case "getUserSetting":
                    {
                        var answer = Ok();
                        answer.Merge(user.Settings);
                        return answer;
                    }

                case "setUserSetting":
                    user.Settings["Notice"] = ParseInt(Get(p, "notice"));
                    user.Settings["DisablePriceDropped"] = ParseInt(Get(p, "disablePriceDropped"));
                    user.Settings["DisableLastChance"] = ParseInt(Get(p, "disableLastChance"));
                    user.Settings["DisableWaitOver"] = ParseInt(Get(p, "disableWaitOver"));
                    user.Settings["ReceiveTime"] = ParseInt(Get(p, "receiveTime"));
                    user.Settings["Newsletter"] = ParseInt(Get(p, "newsletter"));
                    user.Settings["SyncCortexGames"] = ParseInt(Get(p, "syncGames"));
                    user.Settings["WishlistPolicy"] = ParseInt(Get(p, "wishlistPolicy"));
                    return Ok();

                case "setUserLastLanguage":
                    if (string.IsNullOrEmpty(Get(p, "language"))) return Code(CodeBadParameter);
                    user.Settings["Language"] = Get(p, "language");
                    return Ok();

                case "importWishlist":
                    {
                        var distributor = Get(p, "distributor");
                        if (string.IsNullOrEmpty(distributor)) return Code(CodeBadParameter);
                        // No platform spider here: an empty profile name is an account that does not exist (106), any other is synced (101).
                        var userOpenId = Get(p, "userOpenId");
                        user.Platforms[distributor] = new PlatformState
                        {
                            UserOpenId = userOpenId,
                            SyncStatus = string.IsNullOrWhiteSpace(userOpenId) ? 106 : 101,
                        };
                        return Ok();
                    }

                case "disableImportWishlist":
                    {
                        var distributor = Get(p, "distributor");
                        PlatformState platform;
                        if (user.Platforms.TryGetValue(distributor, out platform))
                        {
                            user.Platforms.Remove(distributor);
                        }
                        return Ok();
                    }

                case "getImportWishlistConnectStatus":
                    {
                        var items = new JArray();
                        foreach (var pair in user.Platforms)
                        {
                            items.Add(new JObject { ["Distributor"] = pair.Key, ["ImportType"] = 1, ["Status"] = pair.Value.WishlistStatus });
                            items.Add(new JObject { ["Distributor"] = pair.Key, ["ImportType"] = 2, ["Status"] = pair.Value.GamesStatus });
                        }
                        return Ok(new JObject { ["Items"] = items });
                    }

                case "setImportWishlistStatus":
                    {
                        PlatformState platform;
                        if (!user.Platforms.TryGetValue(Get(p, "distributor"), out platform)) return Code(CodeBadParameter);
                        var importType = ParseInt(Get(p, "importType"));
                        var importStatus = ParseInt(Get(p, "importStatus"));
                        if (importType == 1) platform.WishlistStatus = importStatus;
                        else if (importType == 2) platform.GamesStatus = importStatus;
                        else return Code(CodeBadParameter);
                        // Turning the wishlist sync off deletes its result (100).
                        if (importType == 1) platform.SyncStatus = importStatus == 1 ? (string.IsNullOrWhiteSpace(platform.UserOpenId) ? 106 : 101) : 100;
                        return Ok();
                    }

                case "getImportWishlistStatus":
                    {
                        PlatformState platform;
                        if (!user.Platforms.TryGetValue(Get(p, "distributor"), out platform)) return Ok(new JObject { ["Status"] = 100 });
                        return Ok(new JObject { ["Status"] = platform.SyncStatus });
                    }

                case "getImportWishlistResult":
                    {
                        var items = new JArray();
                        foreach (var pair in user.Platforms)
                            items.Add(new JObject { ["Distributor"] = pair.Key, ["Title"] = new JArray(), ["Status"] = pair.Value.SyncStatus });
                        return Ok(new JObject { ["Items"] = items });
                    }

                case "getGameInfoByTitle":
                    {
                        var title = Get(p, "title");
                        var games = Data.Games.Where(g => string.Equals((string)g["ItemTitle"], title, StringComparison.OrdinalIgnoreCase)).ToList();
                        return Ok(new JObject { ["Items"] = ToItems(games, user) });
                    }

                case "getGameDlcById":
                    {
                        var id = ParseLong(Get(p, "itemId"));
                        return Ok(new JObject { ["Items"] = ToItems(Data.Games.Where(g => (long?)g["ParentId"] == id), user) });
                    }

                case "getAllUserOwnedGames":
                    {
                        var owned = Data.Games.Where(g => user.Owned.Contains((long)g["ItemId"]))
                            .Select(g => new JObject
                            {
                                ["ItemId"] = g["ItemId"],
                                ["ItemTitle"] = g["ItemTitle"],
                                ["ItemCoverArt"] = g["ItemCoverArt"]?.DeepClone(),
                                ["OwnedPlatform"] = g["Platform"]?.DeepClone() ?? 0,
                                ["OwnedPlatformUrl"] = g["BuyUrl"]?.DeepClone() ?? string.Empty,
                            });
                        return Ok(new JObject { ["Items"] = new JArray(Page(owned, p, "pageSize")) });
                    }

                case "recommendMarkItem":
                    {
                        var id = ParseLong(Get(p, "item_id"));
                        if (!Data.Games.Any(g => (long)g["ItemId"] == id)) return Code(CodeBadParameter);
                        if (p.ContainsKey("alreadyOwn"))
                        {
                            if (ParseInt(p["alreadyOwn"]) == 1) user.Owned.Add(id); else user.Owned.Remove(id);
                        }
                        if (p.ContainsKey("interesting"))
                        {
                            if (ParseInt(p["interesting"]) == 1) user.Interesting.Add(id); else user.Interesting.Remove(id);
                        }
                        return Ok();
                    }

                case "getAllGames":
                    {
                        // The client encodes the key once more than the query (MelraZo.Services.Deals DealsService.GetGamesAsync).
                        var key = Uri.UnescapeDataString(Get(p, "key"));
                        var games = Data.Games.Where(g => g["ParentId"] == null &&
                            ((string)g["ItemTitle"] ?? string.Empty).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
                        return Ok(new JObject { ["Items"] = ToItems(Page(games, p, "pageNum"), user) });
                    }

                case "getRecommendList":
                    {
                        var id = ParseLong(Get(p, "itemId"));
                        var source = Data.Games.FirstOrDefault(g => (long)g["ItemId"] == id);
                        var genres = source == null ? new HashSet<int>() : new HashSet<int>(((source["ItemGenre"] as JArray) ?? new JArray()).Select(t => (int)t));
                        var games = Data.Games.Where(g => (long)g["ItemId"] != id && g["ParentId"] == null &&
                            ((g["ItemGenre"] as JArray) ?? new JArray()).Any(t => genres.Contains((int)t)));
                        return Ok(new JObject { ["Items"] = ToItems(Page(games, p, "pageNum"), user) });
                    }

                case "getCategory":
                    return Ok(new JObject { ["Items"] = new JArray(Data.Categories.Select(c => c.DeepClone())) });

                case "getGameCategoryList":
                    {
                        var id = ParseInt(Get(p, "categoryId"));
                        var games = Data.Games.Where(g => ((g["CategoryIds"] as JArray) ?? new JArray()).Any(t => (int)t == id));
                        return Ok(new JObject { ["Items"] = ToItems(Page(games, p, "pageNum"), user) });
                    }

                case "setNewUserCortexSign":
                    {
                        var list = new JArray();
                        if (Data.PaidToPlay != null)
                        {
                            var campaign = (JObject)Data.PaidToPlay.DeepClone();
                            campaign["ZsilverFulled"] = IsDepleted(user) ? 1 : 0;
                            list.Add(campaign);
                        }
                        return Ok(new JObject { ["ZsilverList"] = list });
                    }

                case "setCortexStreamingSign":
                    {
                        var key = Get(p, "key");
                        if (key != "streaming_start" && key != "streaming_end") return Code(CodeBadParameter);
                        return Ok();
                    }

                case "setCortexPlayGameTime":
                    return PlayGameTime(p, user);

                case "claimNewPlayGameTime":
                    return Claim(p, user);

                case "getNewUserZsilver":
                    return Ok(new JObject
                    {
                        ["NotificationNumber"] = user.Rewards.Count,
                        ["Items"] = new JArray(user.Rewards.Select(r => r.DeepClone())),
                    });
            }
            status = 404;
            return new JObject { ["description"] = "Unknown route." };
        }

        /// <summary>serviceType 1 starts a session (guid) of a campaign game, 2 is a heartbeat of a started session.</summary>
        private JObject PlayGameTime(Dictionary<string, string> p, UserState user)
        {
            var guid = Get(p, "guid");
            var signTime = ParseLong(Get(p, "signTime"));
            var isIdle = ParseInt(Get(p, "isIdle")) == 1;
            PlaySession session;
            switch (ParseInt(Get(p, "serviceType")))
            {
                case 1:
                    if (FindCampaignGame(Get(p, "gmsGuid")) == null) return Code(CodeGameNotSupported);
                    if (!user.Sessions.TryGetValue(guid, out session))
                    {
                        session = new PlaySession { GmsGuid = Get(p, "gmsGuid") };
                        session.Beats.Add(new KeyValuePair<long, bool>(signTime, false));
                        user.Sessions.Add(guid, session);
                    }
                    return Ok();
                case 2:
                    if (!user.Sessions.TryGetValue(guid, out session) || session.Claimed) return Code(CodeUnknownSession);
                    session.Beats.Add(new KeyValuePair<long, bool>(signTime, isIdle));
                    return Ok();
                default:
                    return Code(CodeBadParameter);
            }
        }

        /// <summary>
        /// Settles a session: the time between its start and its last heartbeat (idle stretches left out), in minutes,
        /// times the game's per-minute rate (featured, or the double rate inside the double window), rounded down and capped by the daily limit.
        /// A settled session answers -7; newGuid starts the next session of the same game at the claim time.
        /// </summary>
        private JObject Claim(Dictionary<string, string> p, UserState user)
        {
            if (Data.PaidToPlay == null || ParseInt(Get(p, "zsilverId")) != (int)Data.PaidToPlay["ZsilverId"])
                return Code(CodeUnknownReward);
            PlaySession session;
            if (!user.Sessions.TryGetValue(Get(p, "guid"), out session)) return Code(CodeUnknownSession);

            var signTime = ParseLong(Get(p, "signTime"));
            var newGuid = Get(p, "newGuid");
            if (!string.IsNullOrEmpty(newGuid) && !user.Sessions.ContainsKey(newGuid))
            {
                var next = new PlaySession { GmsGuid = session.GmsGuid };
                next.Beats.Add(new KeyValuePair<long, bool>(signTime, false));
                user.Sessions.Add(newGuid, next);
            }
            if (session.Claimed)
            {
                var again = Code(CodeAlreadyClaimed);
                again["ZSilverNumber"] = 0;
                return again;
            }
            session.Claimed = true;

            long seconds = 0;
            var idled = false;
            for (var i = 1; i < session.Beats.Count; i++)
            {
                if (session.Beats[i].Value) { idled = true; continue; }
                seconds += Math.Max(0, session.Beats[i].Key - session.Beats[i - 1].Key);
            }
            var minutes = seconds / 60.0;

            var game = FindCampaignGame(session.GmsGuid);
            var campaign = Data.PaidToPlay;
            var rate = game != null && (int?)game["isFeature"] == 1 ? (double?)campaign["FeaturedZsilver"] ?? 0 : (double?)campaign["NormalZsilver"] ?? 0;
            var doubleRate = game == null ? 0 : (double?)game["DoubleMinute"] ?? 0;
            var now = NowSeconds();
            var doubleStart = (long?)campaign["GameDoubleStartTime"] ?? 0;
            var doubleEnd = (long?)campaign["GameDoubleEndTime"] ?? 0;
            var isDouble = doubleRate > 0 && doubleStart > 0 && now >= doubleStart && (doubleEnd == 0 || now < doubleEnd);

            var total = (int)Math.Floor(minutes * (isDouble ? doubleRate : rate));
            var doublePart = isDouble ? Math.Max(0, total - (int)Math.Floor(minutes * rate)) : 0;

            var fulled = false;
            var today = DateTime.UtcNow.Date;
            int earned;
            user.EarnedByDay.TryGetValue(today, out earned);
            if (Data.DailyZSilverLimit > 0 && earned + total >= Data.DailyZSilverLimit)
            {
                fulled = true;
                total = Math.Max(0, Data.DailyZSilverLimit - earned);
                doublePart = Math.Min(doublePart, total);
            }
            user.EarnedByDay[today] = earned + total;

            if (total > 0)
            {
                var id = _nextRewardID++;
                user.Rewards.Add(new JObject
                {
                    ["ZSilverID"] = id,
                    ["ZSilverNumber"] = total,
                    ["Url"] = string.Format(CultureInfo.InvariantCulture, "{0}rewards/{1}", _prefix, id),
                });
            }

            return Ok(new JObject
            {
                ["ZSilverNumber"] = total,
                ["ZSilverNumberDouble"] = doublePart,
                ["ZsilverIdled"] = idled ? 1 : 0,
                ["ZsilverFulled"] = fulled ? 1 : 0,
            });
        }

        private bool IsDepleted(UserState user)
        {
            int earned;
            return Data.DailyZSilverLimit > 0 && user.EarnedByDay.TryGetValue(DateTime.UtcNow.Date, out earned) && earned >= Data.DailyZSilverLimit;
        }

        private JObject FindCampaignGame(string gmsGuid)
        {
            Guid id;
            if (Data.PaidToPlay == null || !Guid.TryParse(gmsGuid, out id)) return null;
            foreach (JObject game in (Data.PaidToPlay["GameList"] as JArray) ?? new JArray())
            {
                Guid main;
                if (Guid.TryParse((string)game["GmsGuid"], out main) && main == id) return game;
                foreach (var extra in (game["ExtraGuid"] as JArray) ?? new JArray())
                {
                    Guid other;
                    if (Guid.TryParse((string)extra, out other) && other == id) return game;
                }
            }
            return null;
        }

        private static IEnumerable<JObject> Page(IEnumerable<JObject> items, Dictionary<string, string> p, string sizeName)
        {
            var page = Math.Max(1, ParseInt(Get(p, "page")));
            var size = ParseInt(Get(p, sizeName));
            if (size <= 0) return items;
            return items.Skip((page - 1) * size).Take(size);
        }

        /// <summary>Games with this user's marks (AlreadyOwned, Interesting).</summary>
        private static JArray ToItems(IEnumerable<JObject> games, UserState user)
        {
            var items = new JArray();
            foreach (var g in games)
            {
                var item = (JObject)g.DeepClone();
                var id = (long)g["ItemId"];
                item["AlreadyOwned"] = user.Owned.Contains(id) ? 1 : 0;
                item["Interesting"] = user.Interesting.Contains(id) ? 1 : 0;
                items.Add(item);
            }
            return items;
        }

        private static string Get(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static int ParseInt(string s)
        {
            int value;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static long ParseLong(string s)
        {
            long value;
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static long NowSeconds()
        {
            return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        private static JObject Ok(JObject body = null)
        {
            var answer = Code(CodeOK);
            if (body != null) answer.Merge(body);
            return answer;
        }

        private static JObject Code(int code)
        {
            return new JObject { ["Code"] = code };
        }
    }
}
