/*
 * HTTP client for the remote controller. Init stores the server URL and bearer token; GetChannel
 * posts client_id and mac_address as a form to /channel and turns the JSON reply into a
 * ChannelInfo. Init must be called first, or CreateRequest throws InvalidOperationException.
 */
using Newtonsoft.Json.Linq;
using RestrictionsChannel.Commons;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RestrictionsChannel.RemoteControls
{
    public interface IRemoteController
    {
        void Init(string serverUrl, string token);
        Task<ChannelInfo> GetChannel(string clientID, string macAddress);
    }

    public class RemoteController : IRemoteController
    {
        string _serverUrl;
        string _token;

        public async Task<ChannelInfo> GetChannel(string clientID, string macAddress) {
            using (HttpClient client = new HttpClient()) {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("client_id", clientID);
                parameters.Add("mac_address", macAddress);

                using (HttpRequestMessage request = CreateRequest(HttpMethod.Post, "/channel")) {
                    request.Content = CreatePostBody(parameters);

                    using (HttpResponseMessage response = await client.SendAsync(request)) {
                        // A non-success status throws here, outside the try below, so that
                        // exception reaches the caller unwrapped.
                        response.EnsureSuccessStatusCode();

                        string content = await response.Content.ReadAsStringAsync();
                        // Only parsing and mapping errors are wrapped, into a FormatException that
                        // includes the response body.
                        try {
                            return await Task.Run(() => {
                                JObject jObj = JObject.Parse(content);
                                return ChannelInfo.FromJson(jObj);
                            });
                        } catch (Exception ex) {
                            throw ExceptionFactory.CreateJsonFormatError(ex, content);
                        }
                    }
                }
            }
        }

        public void Init(string serverUrl, string token) {
            _serverUrl = serverUrl;
            _token = token;
        }

        /// <summary>
        /// Appends "&amp;key=value" for each entry, then strips the leading ampersand, giving for
        /// example client_id=abc&amp;mac_address=xyz. Values are written as they are, without
        /// escaping, and an empty dictionary makes Remove throw ArgumentOutOfRangeException.
        /// </summary>
        HttpContent CreatePostBody(Dictionary<string, object> parameters) {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (KeyValuePair<string, object> kvp in parameters) {
                stringBuilder.Append($"&{kvp.Key}={kvp.Value}");
            }
            stringBuilder.Remove(0, 1);
            HttpContent content = new StringContent(stringBuilder.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            return content;
        }

        HttpRequestMessage CreateRequest(HttpMethod method, string pathFormat, params object[] parameters) {
            if (string.IsNullOrEmpty(_serverUrl))
                throw new InvalidOperationException("ServerUrl is empty.");

            if (string.IsNullOrEmpty(_token))
                throw new InvalidOperationException("Token is empty.");

            // With no parameters the format leaves "/channel" as it is; any braces in the path
            // would be treated as placeholders.
            string path = string.Format(pathFormat, parameters);

            string url = UrlHelper.Combine(_serverUrl, path);

            HttpRequestMessage request = new HttpRequestMessage(method, url);
            request.Headers.Add("Authorization", $"Bearer {_token}");

            return request;
        }
    }
}
