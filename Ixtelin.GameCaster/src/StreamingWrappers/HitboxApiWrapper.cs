/*
 * Wraps the Hitbox streaming API for login, account lookup, title updates and stream setup, using
 * two transports: direct HttpClient calls to api.hitbox.tv (GetUserInfo, GetTokenEx) and blocking
 * XSplitServicesQuery calls to the "hitbox" service, each run inside Task.Run so callers can await
 * them. GetUserStreamingest chains the query calls: it fetches the stream key, creates a channel
 * and fetches again when the response code is not "OK", then replaces the ingest URL with the
 * first GetBestIngest entry. UpdateTitle likewise calls GetGames to resolve a category id before
 * sending its update. No state is kept between calls, since each request builds its own client or
 * query, and exceptions are caught, logged and turned into null or a result object instead of
 * being thrown.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Stream.Hitbox;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.Account.Hitbox;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// Every member is static and takes its credentials as parameters, so callers never create an
    /// instance.
    /// </summary>
    public class HitboxApiWrapper
    {
        /// <summary>
        /// Application token that GetLoginUrl appends to the login URL.
        /// </summary>
        const string appToken = "YOUR_APP_TOKEN";
        const string appSecret = "YOUR_APP_SECRET";
        /// <summary>
        /// Login with whitelisted subdomain:
        /// https://api.hitbox.tv/oauth/login?app_token={appToken}
        /// </summary>
        public static string GetLoginUrl()
        {
            // Built from the compile-time app token alone, so every call returns the same URL.
            var loginUrl = $"https://api.hitbox.tv/oauth/login?app_token={appToken}";

            return loginUrl;
        }

        /// <summary>
        /// Resolves an OAuth token to its account name with GET /userfromtoken/{token} and pairs
        /// the two in a HitboxAuthorizationInfo. A success status with a body yields that info; a
        /// success status with an empty body and a non-success status both give a null value with
        /// the flag false, so the value alone does not tell those two cases apart.
        /// </summary>
        public static async Task<NetworkResult<HitboxAuthorizationInfo>> GetUserInfo(string token)
        {
            // Declared outside the try so the catch block can log whatever body was read before
            // the failure; it is still null if the request itself threw.
            string responsStr = null;
            try
            {
                var url = $"https://api.hitbox.tv/userfromtoken/{token}";

                // A new client for each call, disposed when the using block ends.
                using (var httpClient = CreateHttpClient())
                {
                    var response = await httpClient.GetAsync(url);

                    responsStr = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetAccountInfo Success");

                        if (!string.IsNullOrEmpty(responsStr))
                        {
                            // Parsed as dynamic, so when the JSON object has no user_name the
                            // account name becomes null instead of throwing.
                            dynamic content = JsonConvert.DeserializeObject(responsStr);
                            string accountName = content.user_name;
                            var _info = new HitboxAuthorizationInfo
                            {
                                AccoutName = accountName,
                                Token = token
                            };
                            return new NetworkResult<HitboxAuthorizationInfo>(_info, false);
                        }
                        else
                        {
                            return new NetworkResult<HitboxAuthorizationInfo>(null, false);
                        }
                    }
                    else
                    {
                        return new NetworkResult<HitboxAuthorizationInfo>(null, false);
                    }

                }
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog($"Hitbox GetToken Ex :{ex} ------responStr:{responsStr}", true);
                // Only exceptions that IsNetWorkError accepts produce a constructed result, with
                // the second argument true; every other exception returns
                // default(NetworkResult<...>).
                if (ex.IsNetWorkError())
                {
                    return new NetworkResult<HitboxAuthorizationInfo>(null, true);
                }

                return default(NetworkResult<HitboxAuthorizationInfo>);
            }
        }
        /// <summary>
        /// CURL POST https://api.hitbox.tv/auth/token
        /// </summary>

        internal static Task<NetworkResult<string>> GetToken(HitboxLoginParameter parameter)
        {
            // QuerySync blocks, so the query runs on a thread-pool thread and the caller awaits
            // the task.
            return Task.Run(() =>
            {
                // A null parameter returns default without any query.
                if (parameter == null) return default(NetworkResult<string>);

                try
                {
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["username"] = parameter.login;
                    query["password"] = parameter.pass;
                    // The login and pass values go to the service's GetOAuthInfo operation as
                    // username and password, and the token is read back from the answer's
                    // authToken property.
                    var answer = query.QuerySync("hitbox", "GetOAuthInfo");
                    var responseContent = answer.TryGetProperty("responseContent");
                    var authToken = answer.TryGetProperty("authToken");

                    return new NetworkResult<string>(authToken, false);
                }
                catch (Exception ex)
                {
                    // MessageBox.Show is modal, so this task does not log or return until the box
                    // is dismissed.
                    System.Windows.MessageBox.Show(ex.ToString());

                    SingletonBase<FPSService>.Instance.PrintLog($"hitbox GetToken Ex:{ex}", true);
                    if (ex.IsNetWorkError())
                    {
                        return new NetworkResult<string>(null, true);
                    }

                    return default(NetworkResult<string>);
                }
            });
        }

        /// <summary>
        /// POST https://api.hitbox.tv/media/live/{user_name}
        /// channel_title:The status is a free-form field and can contain any sort of data, such as a slogan or message about the channel(this is what appears in website´s "Announcement" box)
        /// </summary>
        internal static async Task<NetworkResult<bool>> UpdateTitle(HitboxAuthorizationInfo _info, string status, string gameName)
        {
            // With no account info nothing is sent, and the result is false with the flag false.
            if (_info == null) return new NetworkResult<bool>(false, false);

            try
            {
                XSplitServicesQuery query = new XSplitServicesQuery();
                query["username"] = _info.AccoutName;
                query["authtoken"] = _info.Token;
                query["media_status"] = status;

                //获取GameName对应的category id
                var games = await GetGames(gameName);
                // GetGames returns null when its query throws, and then the update is sent without
                // a category.
                if (games!=null)
                {
                    HitboxGame showGame = null;

                    // A single search hit is used even if its name differs from gameName. With
                    // several hits only an exact, case-sensitive name match counts, and with zero
                    // hits or no match media_category_id stays unset; for example, two hits where
                    // neither name equals gameName send no category.
                    if(games.Count == 1)
                    {
                        showGame = games[0];
                    }
                    else
                    {
                        showGame = games.FirstOrDefault(m => m.Category_name == gameName);
                    }
                    if(showGame!=null)
                    {
                        query["media_category_id"] = showGame.Category_id;
                    }
                 
                }

                // Success is reported whenever QuerySync returns without throwing, whatever the
                // answer holds.
                var answer = query.QuerySync("hitbox", "UpdateLiveMedia");
                var responseContent = answer.TryGetProperty("responseContent");
                return new NetworkResult<bool>(true, false);
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog($"Hitbox UpdateTitle Ex:{ex}", true);
                if (ex.IsNetWorkError())
                {
                    return new NetworkResult<bool>(false, true);
                }

                return new NetworkResult<bool>(false, false);
            }
        }

        /// <summary>
        /// Returns the stream key data with its ingest URL replaced by the best-ingest choice, or
        /// null on empty inputs, a null lookup or any exception.
        /// </summary>
        internal static async Task<UserStreamingest2> GetUserStreamingest(string name, string token)
        {
            if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(token))
            {
                return null;
            }

            try
            {
               var result = await GetStreamKey(name, token);
                // A null first lookup means GetStreamKey failed or got empty inputs, so there is
                // nothing to retry.
                if(result==null)
                {
                    if(result==null) return null;
                }
                // Any response code other than "OK" triggers CreateChannel, whose result is not
                // read, and one more lookup; that second answer's code is not checked, so it is
                // returned whatever it says unless it is null.
                if(result!=null&&result.ResponseCode!="OK")
                {
                    //需要登录才能获取StreamKey，所以再创建channel
                    await CreateChannel(name, token);
                    //再次获取
                    result = await GetStreamKey(name, token);
                    if (result == null)
                    {
                        return null;
                    }
                }
             
                //Test Best Ingest
                var list =await GetBestIngest(name, token);
                // Only the first entry is used, and GetBestIngest asks the service for one result.
                // If the list is null or empty, the URL from GetStreamKey is kept.
                if(list!=null&&list.Count>0)
                {
                    result.StreamDefaultIngestUrl = list[0].IngestUrl;
                }
                SingletonBase<FPSService>.Instance.PrintLog($"GetUserStreamingest:{result.StreamDefaultIngestUrl}");
                return result;
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetUserStreamingest Ex:" + ex, true);
                return null;
            }
        }

        /// <summary>
        /// 创建频道,如果已经创建过将抛出{"message":"User already has a channel"}异常
        /// </summary>
        private static Task<NetworkResult<bool>> CreateChannel(string name, string token)
        {
            // Returns false on empty inputs or any exception, including the one the summary
            // describes for an existing channel; GetUserStreamingest calls it without reading the
            // result.
            return Task.Run(() =>
            {
                if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(token))
                {
                    return new NetworkResult<bool>(false, false);
                }

                try
                {
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["username"] = name;
                    query["authtoken"] = token;
                    var answer = query.QuerySync("hitbox", "CreateChannel");
                    var responseContent = answer.TryGetProperty("responseContent");

                    return new NetworkResult<bool>(true, false);
                }
                catch (Exception ex)
                {
                    SingletonBase<FPSService>.Instance.PrintLog("Hitbox UpdateTitle Ex:" + ex, true);
                    if (ex.IsNetWorkError())
                    {
                        return new NetworkResult<bool>(false, true);
                    }

                    return new NetworkResult<bool>(false, false);
                }
            });
        }

        /// <summary>
        /// Returns null for empty inputs or on any exception; otherwise it returns a new object
        /// with its three fields copied from the answer, and checking ResponseCode is left to the
        /// caller.
        /// </summary>
        internal static Task<UserStreamingest2> GetStreamKey(string name, string token)
        {
            return Task.Run(() =>
            {
                if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(token))
                {
                    return null;
                }

                try
                {
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["username"] = name;
                    query["authtoken"] = token;
                    var answer = query.QuerySync("hitbox", "GetStreamKey");
                    var responseContent = answer.TryGetProperty("responseContent");

                    return new UserStreamingest2
                    {
                        StreamDefaultIngestUrl = answer.TryGetProperty("stream_default_ingest_url"),
                        StreamPath = answer.TryGetProperty("stream_path"),
                        ResponseCode= answer.TryGetProperty("responseCode")
                    };
                }
                catch (Exception ex)
                {
                    SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetUserStreamingest Ex:" + ex, true);
                    return null;
                }
            });
        }

        /// <summary>
        /// Searches categories by name. The answer is flat: result_count gives N, and entry i sits
        /// under category_id{i} and category_name{i} for i from 1 to N; for example, result_count
        /// "2" reads category_id1, category_name1, category_id2 and category_name2.
        /// </summary>
        internal static Task<System.Collections.Generic.List<HitboxGame>> GetGames(string gameName)
        {
            return Task.Run(() =>
            {
                try
                {
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["query"] = gameName;
                    var answer = query.QuerySync("hitbox", "GetGames");
                    var responseContent = answer.TryGetProperty("responseContent");
                    var countStr = answer.TryGetProperty("result_count");
                    int count = 0;
                    // Parsed with invariant culture; a missing or non-numeric count leaves count
                    // at 0, so the method returns an empty list rather than null.
                    int.TryParse(countStr, System.Globalization.NumberStyles.Integer,System.Globalization.NumberFormatInfo.InvariantInfo, out count);


                    var list = new System.Collections.Generic.List<HitboxGame>();
                    // Indexes start at 1 to match the numbered property names in the answer.
                    for (var i = 1; i <= count; i++)
                    {
                        var game = new HitboxGame();
                        game.Category_id = answer.TryGetProperty($"category_id{i}");
                        game.Category_name = answer.TryGetProperty($"category_name{i}");
                        list.Add(game);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetUserStreamingest Ex:" + ex, true);
                    return null;
                }
            });
        }

        /// <summary>
        /// Uses the same numbered-property layout as GetGames. The request asks for one result, but
        /// the loop follows whatever result_count the answer reports.
        /// </summary>
        internal static Task<System.Collections.Generic.List<StreamIngest>> GetBestIngest(string name, string token)
        {
            return Task.Run(() =>
            {
                if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(token))
                {
                    return null;
                }

                try
                {
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["username"] = name;
                    query["authtoken"] = token;
                    query["count"] = "1";
                    var answer = query.QuerySync("hitbox", "GetBestIngest");
                    var responseContent = answer.TryGetProperty("responseContent");
                    var countStr = answer.TryGetProperty("result_count");
                    int count = 0;
                    // As in GetGames, an unparsable count gives an empty list, which
                    // GetUserStreamingest treats like null.
                    int.TryParse(countStr, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out count);
 

                    var list = new System.Collections.Generic.List<StreamIngest>();
                    for (var i = 1; i <= count; i++)
                    {
                        var ingest = new StreamIngest();
                        // All fields stay strings as returned; no ping value is parsed or compared
                        // here, so list order is the service's order.
                        ingest.IngestLocation=answer.TryGetProperty($"ingest_location{i}");
                        ingest.IngestUrl = answer.TryGetProperty($"ingest_url{i}");
                        ingest.AveragePing = answer.TryGetProperty($"average_ping{i}");
                        ingest.PingMin = answer.TryGetProperty($"ping_min{i}");
                        ingest.PingMax = answer.TryGetProperty($"ping_max{i}");
                        ingest.Count = answer.TryGetProperty($"count{i}");
                        var errorCount = answer.TryGetProperty($"error_count{i}");
                        list.Add(ingest);
                    }
                    return list;
                }
                catch (Exception ex)
                {
                    SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetUserStreamingest Ex:" + ex, true);
                    return null;
                }
            });
        }

        /// <summary>
        /// Posts the login parameter as JSON to /auth/token and returns its authToken. It returns
        /// null on a non-success status, an empty body or any exception.
        /// </summary>
        public static async Task<string> GetTokenEx(HitboxLoginParameter parameter)
        {
            string responsStr = null;
            try
            {
                var url = "https://api.hitbox.tv/auth/token";

                using (var httpClient = CreateHttpClient())
                {
                    // The body's field names are whatever Newtonsoft produces for
                    // HitboxLoginParameter's members.
                    var json = JsonConvert.SerializeObject(parameter);
                    var response = await httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));

                    responsStr = await response.Content.ReadAsStringAsync();

                    if (response.IsSuccessStatusCode)
                    {
                        SingletonBase<FPSService>.Instance.PrintLog("Hitbox GetToken Success");

                        // A successful but empty body skips this branch and reaches the final
                        // return null.
                        if (!string.IsNullOrEmpty(responsStr)) {
                            dynamic content = JsonConvert.DeserializeObject(responsStr);
                            // The dynamic value is converted to string when returned; a missing
                            // authToken gives null.
                            return content.authToken;
                        }
                    }
                    else
                    {
                        return null;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, with the body read so far, and control falls
                // through to return null.
                SingletonBase<FPSService>.Instance.PrintLog($"Hitbox GetToken Ex :{ex} ------responStr:{responsStr}", true);
            }

            return null;
        }

        /// <summary>
        /// The handler decompresses gzip and deflate bodies before ReadAsStringAsync reads them,
        /// and the explicit Accept-Encoding header lists the same two schemes. The caller owns the
        /// client and must dispose it, as both callers do with using.
        /// </summary>
        static HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient(new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
            });
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");

            return httpClient;
        }
    }
}
