/*
 * Obtains and caches an OAuth2 access token through a single shared instance. GetToken reuses a
 * cached token for up to 60 minutes; otherwise it calls GetAuth. GetAuth posts a password-grant
 * form built by GetAuthRequest and CreateContentParam, then reads access_token from the reply
 * through GetResultInfo. The login token sent with each request comes from the delegate registered
 * through SetTokenFunc, so that call must come before the first fetch. Clear and ForceGetToken
 * empty the cached token, so the next or current call goes back to the server.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;

namespace MelraZo.Services.Account
{
    public class Auth2Service
    {
        /// <summary>
        /// Token
        /// </summary>
        string token;
        /// <summary>
        /// Set only when a fetch yields a non-empty token; GetToken measures the 60-minute lifetime
        /// from this moment.
        /// </summary>
        DateTime tokenFoundTime;
        /// <summary>
        /// token url
        /// </summary>
        string authUrl;
        /// <summary>
        /// 获取登录时返回的token
        /// </summary>
        Func<string> getTokenFunc;

        /// <summary>
        /// Created eagerly by the static initializer; the private constructor makes this the only
        /// instance.
        /// </summary>
        private static Auth2Service instance = new Auth2Service();

        public static Auth2Service Instance
        {
            get
            {
                return instance;
            }
        }

        private Auth2Service()
        {
            authUrl = "https://oauth2.auth.example/token";
        }

        /// <summary>
        /// Returns the cached token or fetches a new one. A token whose tokenFoundTime is more than
        /// 60 minutes old is discarded first. The result is empty when every attempt fails.
        /// </summary>
        public async Task<string> GetToken()
        {
            if(!string.IsNullOrEmpty(token))
            {
                if(((TimeSpan)(DateTime.Now - tokenFoundTime)).TotalMinutes > 60)
                {
                    token = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                // Allows at most four GetAuth attempts: retryTime becomes 1, 2, 3 and 4 before
                // each call, and the check at the top of a fifth pass ends the loop.
                int retryTime = 0;
                do
                {
                    if (retryTime > 3)
                        break;
                    retryTime++;
                    try
                    {
                        await GetAuth();
                        if (!string.IsNullOrEmpty(token))
                            break;
                        else
                            Log("get auth token retry: " + retryTime);
                    }
                    catch(Exception ex)
                    {
                        LogService.Error("GetAuth failed:" + ex.Message + ex.StackTrace);
                    }
                    // Waits 100 ms after a failed attempt; a successful attempt breaks out before
                    // reaching this delay.
                    await Task.Delay(100);

                } while (string.IsNullOrEmpty(token));
                // Stamping the time only on success keeps an empty result from counting as a fresh
                // token.
                if (!string.IsNullOrEmpty(token))
                    tokenFoundTime = DateTime.Now;
            }
            return token;
        }

        public async Task<string> ForceGetToken()
        {
            token = string.Empty;
            string result = await GetToken();

            return result;
        }

        public void Clear()
        {
            token = string.Empty;
        }

        public void SetTokenFunc(Func<string> GetTokenFunc)
        {
            getTokenFunc = GetTokenFunc;
        }

        /// <summary>
        /// Sets token only when the server answers 200 or 201 with a body that parses to an
        /// access_token entry and has no error entry. In every other case token keeps the empty
        /// value GetToken gave it, so the retry loop continues. Nothing is requested while
        /// CurrentUserAccount is empty.
        /// </summary>
        private async Task GetAuth()
        {
            if (!string.IsNullOrEmpty(CommonPaths.CurrentUserAccount))
            {
                using(HttpClient _client = new HttpClient())
                {
                    // getTokenFunc is invoked on every attempt, so SetTokenFunc must have been
                    // called beforehand.
                    HttpRequestMessage request = GetAuthRequest(CommonPaths.CurrentUserID, getTokenFunc.Invoke());
                    HttpResponseMessage response = await _client.SendAsync(request);
                    if(response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(result))
                        {
                            Dictionary<string, string> resultInfo = GetResultInfo(result);
                            if(resultInfo.Count > 0)
                            {
                                if (resultInfo.ContainsKey("error"))
                                    return;
                                if (resultInfo.ContainsKey("access_token"))
                                {
                                    token = resultInfo["access_token"];
                                    return;
                                }
                            }
                        }
                        else
                        {
                            Log("empty auth content");
                            return;
                        }
                    }
                    else
                    {
                        Log("http error:" + response.StatusCode.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// CreateContentParam writes values unescaped, so the login token is escaped here and the
        /// scope is passed already percent-encoded.
        /// </summary>
        private HttpRequestMessage GetAuthRequest(string uuid, string loginToken)
        {
            string requestUri = authUrl;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("grant_type", "password");
            param.Add("uuid", uuid);
            param.Add("token", Uri.EscapeDataString(loginToken));
            param.Add("client_id", "test");
            param.Add("scope", "rc%20cop%20streaming");
            HttpContent content = new StringContent(CreateContentParam(param), Encoding.UTF8);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            request.Content = content;
            return request;
        }

        private string CreateContentParam(Dictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var p in parameters)
            {
                sb.Append(p.Key);
                sb.Append("=");
                sb.Append(p.Value);
                sb.Append("&");
            }
            sb = sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// Reads a flat JSON object by splitting instead of parsing. The first and last characters
        /// (the braces) are removed, the rest is split on commas, and each part is split on colons.
        /// For {"access_token":"abc","token_type":"bearer"} this yields access_token=abc and
        /// token_type=bearer.
        /// </summary>
        private Dictionary<string, string> GetResultInfo(string content)
        {
            content = content.Trim();
            content = content.Remove(0, 1);
            content = content.Remove(content.Length - 1, 1);
            string[] results = content.Split(',');
            Dictionary<string, string> infos = new Dictionary<string, string>();
            foreach(string result in results)
            {
                if(!string.IsNullOrEmpty(result))
                {
                    string[] info = result.Split(':');
                    // A part whose value contains a colon splits into more than two pieces and is
                    // skipped.
                    if(info.Length == 2)
                    {
                        // Strips one leading and one trailing character, the quotes around a JSON
                        // string. A repeated key makes Add throw, and GetToken's catch logs that.
                        string key = info[0].Substring(1, info[0].Length - 2);
                        string value = info[1].Substring(1, info[1].Length - 2);
                        infos.Add(key, value);
                    }
                }
            }
            return infos;
        }

        private void Log(string content)
        {
            LogService.Info("[Auth2Service]" + content);
        }
    }
}
