/*
 * Wraps calls to the Twitch HTTP API and its chat service as static entry points. Each one reads
 * named string parameters from one property store and writes named string results into another.
 * Most follow the same path: read and check the required keys, returning E_INVALIDARG before any
 * network traffic; build a request carrying the client id and, where needed, an OAuth
 * authorization header; store the raw response headers, body and status name; then parse the JSON
 * body into flat keys. A JSON parse failure returns S_FALSE with the raw response already stored,
 * while exceptions thrown by the HTTP exchange are not caught and reach the caller. List results
 * become keys with a 1-based index suffix plus a count key, GetBestIngest also pings and ranks
 * ingests, and InitChat builds, wires and starts a chat object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using XSplitServicesFrameworkLib;
using VHMediaCOMLib;

namespace Twitch
{
    /// <summary>
    /// Holds no static fields, so calls share no data and depend on each other only through values
    /// the caller passes along, such as an access_token obtained from one of the OAuth methods and
    /// then given to the methods that need it.
    /// </summary>
    public static class Twitch
    {
        /// <summary>
        /// One ingest server as read from the ingests response, plus the latency statistics
        /// GetBestIngest gathers for it; the list of these is reordered by ascending average before
        /// results are written.
        /// </summary>
        private class IngestWithPings
        {
            /// <summary>
            /// Average latency reported by the ping tester; the sort key in GetBestIngest, lowest
            /// first.
            /// </summary>
            public float average;
            /// <summary>
            /// Jitter from the ping tester, returned as jitterN but not used for ordering.
            /// </summary>
            public float jitter;
            /// <summary>
            /// Copied from the tester's avg_count output and returned as countN.
            /// </summary>
            public uint count;
            public string id;
            public string name;
            public string url_template;
            /// <summary>
            /// url_template with the {stream_key} placeholder removed; this is the address handed
            /// to the ping tester.
            /// </summary>
            public string url;
            /// <summary>
            /// Text of the ingest's default field as JToken.ToString renders it, e.g. True or False
            /// for a JSON boolean.
            /// </summary>
            public string _default;
            public string availability;
        }

        /// <summary>
        /// Builds the authorization page address for the code flow without any network call:
        /// client_id and redirect_uri are required, scope falls back to a default list, and the
        /// finished address is written to the uri key.
        /// </summary>
        public static HRESULT GetOAuthUri(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id  = String.Empty;
            String redirect_uri  = String.Empty;
            String scope = String.Empty;
            // All keys are read inside one try; if an indexer read throws, the later keys are not
            // read and keep String.Empty, which the check below then treats as missing.
            try
            {
            client_id = pParams["client_id"];
            redirect_uri = pParams["redirect_uri"];
            scope = pParams["scope"];
            }
            catch (Exception e)
            { }
            // Only an empty required value is rejected here; an empty scope is allowed and
            // replaced with the default.
            if(client_id == String.Empty || redirect_uri == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            // Values are concatenated verbatim, so client_id abc, redirect_uri R and no scope give
            // client_id=abc&redirect_uri=R&scope=user_read+channel_read+...&response_type=code in
            // the query.
            if (scope == String.Empty)
            {
                // Scopes are joined with +, the form-encoded space, so the string goes into the
                // query without further escaping.
                scope = "user_read+channel_read+channel_editor+channel_commercial+channel_subscriptions+chat_login";
            }
            //Build URI
            pResults["uri"] = "https://api.twitch.tv/kraken/oauth2/authorize?client_id=" + client_id + "&redirect_uri=" + redirect_uri + "&scope=" + scope + "&response_type=code";
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Exchanges an authorization code for a token by POSTing the authorization_code grant to
        /// the token endpoint; on success the token is stored under access_token next to the raw
        /// responseHeader, responseContent and responseCode keys.
        /// </summary>
        public static HRESULT GetOAuthInfo(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String code = String.Empty;
            String client_id = String.Empty;
            String client_secret = String.Empty;
            String redirect_uri = String.Empty;
            // Same single-try reading as above: a throwing read leaves that key and every later
            // one empty, so the check below rejects the call.
            try
            {
                code = pParams["code"];
                client_id = pParams["client_id"];
                client_secret = pParams["client_secret"];
                redirect_uri = pParams["redirect_uri"];
            }
            catch (Exception e)
            { }
            // All four values must be non-empty; the check runs before any request is built, so
            // invalid input never causes traffic.
            if(client_id == String.Empty || client_secret == String.Empty || code == String.Empty || redirect_uri == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            //Generate post data
            string post0 = "client_id=" + client_id + "&client_secret=" + client_secret + "&redirect_uri=" + redirect_uri + "&code=" + code + "&grant_type=authorization_code";
            // Encoded once so that the same array supplies both ContentLength and the bytes
            // written; the two must agree or the request stream refuses the body.
            byte[] post = UTF8Encoding.UTF8.GetBytes(post0);
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/oauth2/token");
            internal_request.Method = "POST";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            internal_request.ContentLength = post.Length;
            // WebRequest.Create returns an HttpWebRequest for https addresses, so the cast
            // normally succeeds; the Accept value asks the API for its version 3 response format.
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Submit post data
            Stream requestStream = internal_request.GetRequestStream();
            // The body has to be written completely and the stream closed before GetResponse sends
            // the request.
            requestStream.Write(post, 0, post.Length);
            requestStream.Close();
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            // GetResponse throws a WebException on error statuses, so reaching this point means a
            // success status; responseCode holds the enum name, e.g. OK rather than 200.
            try
            {
                // Re-parses the stored body; if it is not JSON or lacks access_token, the indexer
                // yields null and ToString throws, giving S_FALSE while the raw response keys stay
                // set for the caller to inspect.
                JToken root = JToken.Parse(pResults["responseContent"]);
                pResults["access_token"] = root["access_token"].ToString();
            }
            catch (Exception e)
            { 
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Obtains a token with the password grant: the user's name and password go into the POST
        /// body in place of a code, and the rest of the exchange, including the stored keys and the
        /// return codes, matches GetOAuthInfo.
        /// </summary>
        public static HRESULT GetOAuthInfo2(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id = String.Empty;
            String client_secret = String.Empty;
            String username = String.Empty;
            String password = String.Empty;
            String scope = String.Empty;
            // Reading stops at the first key whose read throws; scope is read last, so a missing
            // scope alone does not block the required values.
            try
            {
                client_id = pParams["client_id"];
                client_secret = pParams["client_secret"];
                username = pParams["username"];
                password = pParams["password"];
                scope = pParams["scope"];
            }
            catch (Exception e)
            { }
            // username and password are required here; client_secret is required as well, as in
            // the code flow.
            if (client_id == String.Empty || client_secret == String.Empty || username == String.Empty || password == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            if (scope == String.Empty)
            {
                // Differs from the default in GetOAuthUri by leaving out channel_subscriptions.
                scope = "user_read+channel_read+channel_editor+channel_commercial+chat_login";
            }
            //Generate post data
            string post0 = "client_id=" + client_id + "&client_secret=" + client_secret + "&username=" + username + "&password=" + Uri.EscapeDataString(password ?? String.Empty) + "&scope=" + scope + "&grant_type=password";
            // Only the password passes through Uri.EscapeDataString, e.g. p&ss becomes p%26ss so
            // it cannot split the form fields; the other values enter the body as given.
            byte[] post = UTF8Encoding.UTF8.GetBytes(post0);
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/oauth2/token");
            internal_request.Method = "POST";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            internal_request.ContentLength = post.Length;
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Submit post data
            Stream requestStream = internal_request.GetRequestStream();
            requestStream.Write(post, 0, post.Length);
            // Closing completes the body whose length was fixed above; GetResponse below then
            // sends it.
            requestStream.Close();
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            // Same parsing rule as GetOAuthInfo: S_OK only when the body is JSON with an
            // access_token field.
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                pResults["access_token"] = root["access_token"].ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Fetches the ingest server list, which needs only the client id and no token, and
        /// flattens each entry into _idN, nameN, url_templateN, defaultN and availabilityN with N
        /// from 1, then sets result_count.
        /// </summary>
        public static HRESULT GetIngestList(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id = String.Empty;
            try
            {
                client_id = pParams["client_id"];
            }
            catch (Exception e)
            { }
            if (client_id == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/ingests");
            // A GET with no body; ContentType is set but nothing is written, so no ContentLength
            // is needed.
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            //Return stream params
            int idx = 0;
            // Everything after the raw response is stored sits in one try, so any missing field or
            // wrong JSON shape turns into S_FALSE.
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                // root["ingests"] must be a JSON array; a missing or differently typed value makes
                // the cast or ToArray throw.
                JToken[] children = ((JArray)(root["ingests"])).ToArray();
                for (int id = 0; id < children.Length; id++)
                {
                    // idx is incremented before use, so the first ingest gets suffix 1 and idx
                    // ends equal to the number written, e.g. three ingests give _id1 to _id3 and
                    // result_count 3.
                    idx++;
                    pResults["_id" + idx] = children[id]["_id"].ToString();
                    pResults["name" + idx] = children[id]["name"].ToString();
                    pResults["url_template" + idx] = children[id]["url_template"].ToString();
                    pResults["default" + idx] = children[id]["default"].ToString();
                    pResults["availability" + idx] = children[id]["availability"].ToString();
                }
                // Written only after every entry succeeded; if one entry lacks a field, the
                // numbered keys before it remain but result_count is not set.
                pResults["result_count"] = idx.ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Reads the channel belonging to the access token, since the address names no channel, and
        /// copies seven top-level fields into keys of the same names.
        /// </summary>
        public static HRESULT GetChannel(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String access_token = "";
            String client_id = "";
            try
            {
                access_token = pParams["access_token"];
                client_id = pParams["client_id"];
            }
            catch(Exception e)
            { }
            // Both the token and the client id must be non-empty; the token is what selects the
            // channel.
            if (client_id == String.Empty || access_token == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/channel");
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            // The token goes into the Authorization header with the OAuth scheme, unlike
            // GetRoomMemberships, which passes it in the query.
            internal_request.Headers.Add("Authorization: OAuth " + access_token);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            //Return stream params
            try
            {
                // A field absent from the body gives a null token whose ToString throws; keys set
                // before it stay written and S_FALSE is returned. A field holding JSON null
                // renders as an empty string instead.
                JToken root = JToken.Parse(pResults["responseContent"]);
                pResults["game"] = root["game"].ToString();
                pResults["name"] = root["name"].ToString();
                pResults["status"] = root["status"].ToString();
                pResults["delay"] = root["delay"].ToString();
                // stream_key is copied into the results like any other field.
                pResults["stream_key"] = root["stream_key"].ToString();
                pResults["logo"] = root["logo"].ToString();
                pResults["url"] = root["url"].ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Looks up a named channel's stream with only the client id, no token, and returns just
        /// its viewers value.
        /// </summary>
        public static HRESULT GetViewerCount(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id = "";
            String channel_name = "";
            try
            {
                client_id = pParams["client_id"];
                channel_name = pParams["channel_name"];
            }
            catch (Exception e)
            { }
            // channel_name becomes the last path segment of the address below, so it must be
            // non-empty.
            if (client_id == String.Empty || channel_name == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/streams/"+channel_name);
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            //Return stream params
            try
            {
                // The stream object is taken first: if it is missing, root is null and the next
                // line throws; if it is JSON null, indexing it throws. Both cases end in S_FALSE,
                // not a viewer count of zero.
                JToken root = JToken.Parse(pResults["responseContent"])["stream"];
                //Return current viewer number
                pResults["viewers"] = root["viewers"].ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Changes a channel's status, game and delay with a PUT whose form body holds only the
        /// fields the caller supplied, authorised by the OAuth header.
        /// </summary>
        public static HRESULT UpdateChannel(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String access_token = String.Empty;
            String client_id = String.Empty;
            String channel_name = String.Empty;
            try
            {
                access_token = pParams["access_token"];
                client_id = pParams["client_id"];
                channel_name = pParams["channel_name"];
            }
            catch (Exception e)
            { }
            // Only the token, client id and channel name are required; the three channel fields
            // below are optional.
            if (client_id == String.Empty || access_token == String.Empty || channel_name == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            // Each of these three may be missing; a missing one stays empty and is not sent.
            String channel_status = String.Empty;
            String channel_game = String.Empty;
            String channel_delay = String.Empty;
            // Each optional key gets its own try, so one missing key does not stop the others from
            // being read.
            try { channel_status = pParams["status"]; } catch (Exception e) { }
            try { channel_game = pParams["game"]; } catch (Exception e) { }
            try { channel_delay = pParams["delay"]; } catch (Exception e) { }
            //Generate post data
            String post0 = "";
            // Fields are appended in the fixed order status, game, delay, with & added only when
            // something already precedes; e.g. status Live now and delay 30 give
            // channel[status]=Live%20now&channel[delay]=30.
            if (channel_status != String.Empty)
            {
                post0 += "channel[status]=" + Uri.EscapeDataString(channel_status ?? String.Empty);
            }
            if (channel_game != String.Empty)
            {
                if (post0 != String.Empty)
                {
                    post0 += "&";
                }
                post0 += "channel[game]=" + Uri.EscapeDataString(channel_game ?? String.Empty);
            }
            if (channel_delay != String.Empty)
            {
                if (post0 != String.Empty)
                {
                    post0 += "&";
                }
                // Delay is placed in the body as given, without escaping, whereas status and game
                // are escaped.
                post0 += "channel[delay]=" + (channel_delay);
            }
            // If no optional field was supplied the body is empty and ContentLength is 0, but the
            // PUT is still sent.
            byte[] post = UTF8Encoding.UTF8.GetBytes(post0);
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/channels/" + channel_name);
            internal_request.Method = "PUT";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            internal_request.ContentLength = post.Length;
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Add authorization
            internal_request.Headers.Add("Authorization: OAuth " + access_token);
            //Submit post data
            Stream requestStream = internal_request.GetRequestStream();
            requestStream.Write(post, 0, post.Length);
            requestStream.Close();
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            // Success here only requires the body to parse as JSON; the name token is looked up
            // but its value is not checked.
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                JToken name = root["name"];
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Asks the API to start a commercial on the named channel, sending its length in a POST
        /// form body; the return code comes from the HTTP status instead of from parsed JSON.
        /// </summary>
        public static HRESULT StartCommercial(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String access_token = String.Empty;
            String client_id = String.Empty;
            String channel_name = String.Empty;
            String length = String.Empty;
            try
            {
                access_token = pParams["access_token"];
                client_id = pParams["client_id"];
                channel_name = pParams["channel_name"];
                // ?? also turns a null value into empty, so the default below applies.
                length = pParams["length"] ?? String.Empty;
            }
            catch (Exception e)
            { }
            if (client_id == String.Empty || access_token == String.Empty || channel_name == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            // Length defaults to 30; a supplied value is sent as it is, e.g. 60 gives the body
            // length=60.
            if(length == String.Empty)
            {
                length = "30";
            }
            //Generate post data
            string post0 = "length=" + length;
            byte[] post = UTF8Encoding.UTF8.GetBytes(post0);
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/channels/" + channel_name + "/commercial");
            internal_request.Method = "POST";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            internal_request.ContentLength = post.Length;
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Add authorization
            internal_request.Headers.Add("Authorization: OAuth " + access_token);
            //Submit post data
            Stream requestStream = internal_request.GetRequestStream();
            requestStream.Write(post, 0, post.Length);
            requestStream.Close();
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            // Only 204 No Content counts as success; any other status that GetResponse does not
            // throw on, such as 200, yields S_FALSE even though the response keys are filled.
            if((response as HttpWebResponse).StatusCode == HttpStatusCode.NoContent)
            {
                return HRESULT.S_OK;
            }
            return HRESULT.S_FALSE;
        }

        /// <summary>
        /// Fetches one page of a channel's followers. The query is built from limit, offset,
        /// direction and an optional random value. Each follow becomes follows-*N keys, and the
        /// user names are collected into one comma-separated followers value.
        /// </summary>
        public static HRESULT GetFollowers(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id = String.Empty;
            String channel_name = String.Empty;
            String limit = String.Empty;
            String offset = String.Empty;
            String direction = String.Empty;
            String random = String.Empty;
            try
            {
                client_id = pParams["client_id"];
                channel_name = pParams["channel_name"];
                // Optional keys go through TryGetProperty, and ?? maps a null result to empty so
                // the defaults below apply.
                limit = pParams.TryGetProperty("limit") ?? String.Empty;
                offset = pParams.TryGetProperty("offset") ?? String.Empty;
                direction = pParams.TryGetProperty("direction") ?? String.Empty;
                random = pParams.TryGetProperty("random") ?? String.Empty;
            }
            catch (Exception e)
            { }
            // Only client_id and channel_name are required; no token is sent for this endpoint.
            if (client_id == String.Empty || channel_name == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            // The defaults request the first page of 25 in ascending order: limit 25, offset 0,
            // direction asc.
            if (limit == String.Empty)
            {
                limit = "25";
            }
            if (offset == String.Empty)
            {
                offset = "0";
            }
            if (direction == String.Empty)
            {
                direction = "asc";
            }
            // random is appended only when supplied; with all defaults for channel foo the path
            // ends in foo/follows?direction=asc&limit=25&offset=0.
            string url = "https://api.twitch.tv/kraken/channels/" + channel_name + "/follows?direction="+direction+"&limit="+limit+"&offset="+offset+(random == String.Empty ? "" : ("&random=" + random));
            //Build request
            WebRequest internal_request = WebRequest.Create(url);
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            try
            {
                // Top-level paging values are copied first, so they may already be stored when a
                // later entry fails.
                JToken root = JToken.Parse(pResults["responseContent"]);
                pResults["_total"] = root["_total"].ToString();
                // _links.next must be present; a page without it throws here and returns S_FALSE
                // before any follow keys are written.
                pResults["_links_next"] = root["_links"]["next"].ToString();
                pResults["_links_self"] = root["_links"]["self"].ToString();
                JToken[] children = ((JArray)(root["follows"])).ToArray();
                // follows_count is the number of entries on this page, while _total is the
                // server's overall figure.
                pResults["follows_count"] = children.Length.ToString();
                string followers = "";
                for (int id = 0; id < children.Length; id++)
                {
                    // Keys use id + 1 so they are 1-based like the other list methods, e.g. the
                    // first follow's user name goes to follows-user-name1.
                    pResults["follows-created_at" + (id + 1)] = children[id]["created_at"].ToString();
                    pResults["follows-_links-self" + (id + 1)] = children[id]["_links"]["self"].ToString();
                    pResults["follows-user-_links-self" + (id + 1)] = (children[id]["user"]["_links"])["self"].ToString();
                    pResults["follows-user-logo" + (id + 1)] = (children[id]["user"])["logo"].ToString();
                    pResults["follows-user-display_name" + (id + 1)] = (children[id]["user"])["display_name"].ToString();
                    pResults["follows-user-created_at" + (id + 1)] = (children[id]["user"])["created_at"].ToString();
                    pResults["follows-user-updated_at" + (id + 1)] = (children[id]["user"])["updated_at"].ToString();
                    pResults["follows-user-_id" + (id + 1)] = (children[id]["user"])["_id"].ToString();
                    pResults["follows-user-name" + (id + 1)] = (children[id]["user"])["name"].ToString();
                    // Names get a comma after every entry but the last, e.g. a, b, c give a,b,c;
                    // an empty page gives an empty followers value.
                    followers = followers + (children[id]["user"])["name"].ToString();
                    if (id < (children.Length - 1))
                        followers = followers + ",";
                }
                pResults["followers"] = followers;
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Uses the same paging and flattening as GetFollowers, for the subscriptions endpoint.
        /// Unlike GetFollowers, it needs an access token sent in the OAuth header and has no random
        /// option. It writes subscriptions-*N keys plus a comma-separated subscribers value.
        /// </summary>
        public static HRESULT GetSubscribers(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String access_token = String.Empty;
            String client_id = String.Empty;
            String channel_name = String.Empty;
            String limit = String.Empty;
            String offset = String.Empty;
            String direction = String.Empty;
            try
            {
                access_token = pParams["access_token"];
                client_id = pParams["client_id"];
                channel_name = pParams["channel_name"];
                limit = pParams.TryGetProperty("limit") ?? String.Empty;
                offset = pParams.TryGetProperty("offset") ?? String.Empty;
                direction = pParams.TryGetProperty("direction") ?? String.Empty;
            }
            catch (Exception e)
            { }
            // All three of client id, channel name and token are required, unlike followers, where
            // the token is not read.
            if (client_id == String.Empty || channel_name == String.Empty || access_token == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            if (limit == String.Empty)
            {
                limit = "25";
            }
            if (offset == String.Empty)
            {
                offset = "0";
            }
            if (direction == String.Empty)
            {
                direction = "asc";
            }
            // Built like the follower query, but random is never added.
            string url = "https://api.twitch.tv/kraken/channels/" + channel_name + "/subscriptions?direction=" + direction + "&limit=" + limit + "&offset=" + offset;
            //Build request
            WebRequest internal_request = WebRequest.Create(url);
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Add authorization
            internal_request.Headers.Add("Authorization: OAuth " + access_token);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                pResults["_total"] = root["_total"].ToString();
                pResults["_links_next"] = root["_links"]["next"].ToString();
                pResults["_links_self"] = root["_links"]["self"].ToString();
                // subscriptions must be an array; a missing or non-array value makes the cast or
                // ToArray throw and returns S_FALSE.
                JToken[] children = ((JArray)(root["subscriptions"])).ToArray();
                pResults["subscriptions_count"] = children.Length.ToString();
                string subscribers = "";
                for (int id = 0; id < children.Length; id++)
                {
                    // Unlike a follow, each subscription also contributes its own _id key.
                    pResults["subscriptions-_id" + (id + 1)] = children[id]["_id"].ToString();
                    pResults["subscriptions-created_at" + (id + 1)] = children[id]["created_at"].ToString();
                    pResults["subscriptions-_links-self" + (id + 1)] = children[id]["_links"]["self"].ToString();
                    pResults["subscriptions-user-_links-self" + (id + 1)] = (children[id]["user"]["_links"])["self"].ToString();
                    pResults["subscriptions-user-logo" + (id + 1)] = (children[id]["user"])["logo"].ToString();
                    pResults["subscriptions-user-display_name" + (id + 1)] = (children[id]["user"])["display_name"].ToString();
                    pResults["subscriptions-user-created_at" + (id + 1)] = (children[id]["user"])["created_at"].ToString();
                    pResults["subscriptions-user-updated_at" + (id + 1)] = (children[id]["user"])["updated_at"].ToString();
                    pResults["subscriptions-user-_id" + (id + 1)] = (children[id]["user"])["_id"].ToString();
                    pResults["subscriptions-user-name" + (id + 1)] = (children[id]["user"])["name"].ToString();
                    // Same comma joining as followers: a separator after every name but the last.
                    subscribers = subscribers + (children[id]["user"])["name"].ToString();
                    if (id < (children.Length-1))
                        subscribers = subscribers + ",";
                }
                pResults["subscribers"] = subscribers;
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Fetches the ingest list, pings every ingest during one shared wait, sorts them by
        /// average latency and returns the best count entries with their statistics. It uses the
        /// keys of GetIngestList plus average_pingN, jitterN and countN.
        /// </summary>
        public static HRESULT GetBestIngest(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String client_id = String.Empty;
            try
            {
                client_id = pParams["client_id"];
            }
            catch (Exception e)
            { }
            if (client_id == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            // count and duration are read without a try; an absent or unparsable value falls back
            // to a default further down.
            String count_param = pParams.TryGetProperty("count");
            String duration_param = pParams.TryGetProperty("duration");
            //Build request
            WebRequest internal_request = WebRequest.Create("https://api.twitch.tv/kraken/ingests");
            internal_request.Method = "GET";
            internal_request.ContentType = "application/x-www-form-urlencoded";
            if (internal_request is HttpWebRequest)
            {
                (internal_request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }
            //Add client id
            internal_request.Headers.Add("Client-ID: " + client_id);
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            //Return stream params
            int idx = 0;
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                JToken[] children = ((JArray)(root["ingests"])).ToArray();
                // Each ingest is registered with the tester under its _id, and the same id is used
                // later to read its statistics and stop it.
                XSplitPingTester pinger = new XSplitPingTester();
                List<IngestWithPings> ingests = new List<IngestWithPings>();
                int duration = 0;
                // Wait time in milliseconds for Thread.Sleep: 5000 if duration is absent or not an
                // integer in invariant-culture form.
                if (!int.TryParse(duration_param, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out duration))
                {
                    duration = 5000;
                }
                for (int id = 0; id < children.Length; id++)
                {
                    string url_template = children[id]["url_template"].ToString();
                    string _id = children[id]["_id"].ToString();
                    string name = children[id]["name"].ToString();
                    string _default = children[id]["default"].ToString();
                    string availability = children[id]["availability"].ToString();
                    // The stream key placeholder is stripped, so the pinged address carries no
                    // key.
                    string url = url_template.Replace("{stream_key}","");
                    // Every ingest is started before the single sleep, so one wait covers all of
                    // them instead of one wait each.
                    pinger.Start(_id, url, 350, 0);
                    ingests.Add(new IngestWithPings() { _default = _default, availability = availability, id = _id, name = name, url_template = url_template, url = url });
                }
                // Raised to at least 1000 ms; e.g. a duration of 200 waits 1000, and 8000 waits
                // 8000.
                duration = System.Math.Max(duration, 1000);
                System.Threading.Thread.Sleep(duration);
                for (int id = 0; id < ingests.Count(); id++)
                {
                    uint avg_count;
                    uint last_latency;
                    uint min_latency;
                    uint max_latency;
                    uint latency_variance_accumulator;
                    uint successful_pings;
                    uint failed_pings;
                    float average;
                    float jitter;
                    // Several outputs are read, but only average, jitter and avg_count are kept on
                    // the entry.
                    pinger.GetStats(ingests[id].id, out avg_count, out last_latency, out min_latency, out max_latency, out latency_variance_accumulator, out successful_pings, out failed_pings, out average, out jitter);
                    pinger.Stop(ingests[id].id);
                    ingests[id].average = average;
                    ingests[id].jitter = jitter;
                    ingests[id].count = avg_count;
                    // Inserts the entry just measured into the sorted prefix. Entries before id
                    // are measured and ordered by ascending average, while entries after id are
                    // untouched. Moving one entry within the prefix never skips an unmeasured one.
                    if (id > 0)
                    {
                        // j walks back while the new average is lower; the first earlier entry
                        // with an equal or lower average stops it, so ties keep their original
                        // order. With averages 10, 30, 20 at id 2: 20 < 30, j becomes 2, 20 >= 10
                        // breaks, j-- gives 1, and the entry moves to index 1, giving 10, 20, 30.
                        int j = 1;
                        if (ingests[id].average < ingests[id - j].average)
                        {
                            j++;
                            // If no earlier entry stops it, the loop ends at j = id + 1 and j--
                            // leaves id, so the entry moves to index 0; e.g. 10, 30, 5 becomes 5,
                            // 10, 30.
                            for (; j <= id; j++)
                            {
                                if (ingests[id].average >= ingests[id - j].average)
                                {
                                    break;
                                }
                            }
                            j--;
                            IngestWithPings tmp = ingests[id];
                            ingests.RemoveAt(id);
                            ingests.Insert(id - j, tmp);
                        }
                    }
                }
                int count = 0;
                // A failed parse sets count to 0, which Max lifts to 1, so by default only the
                // single best ingest is returned.
                int.TryParse(count_param, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out count);
                count = Math.Max(count, 1);
                // Stops at the smaller of the requested count and the number of ingests; count 3
                // with two ingests writes suffixes 1 and 2 and result_count 2.
                for (int id = 0; id < count && id < ingests.Count(); id++)
                {
                    idx++;
                    pResults["_id" + idx] = ingests[id].id;
                    pResults["name" + idx] = ingests[id].name;
                    pResults["url_template" + idx] = ingests[id].url_template;
                    pResults["default" + idx] = ingests[id]._default;
                    pResults["availability" + idx] = ingests[id].availability;
                    // float.ToString uses the current culture, so the decimal separator depends on
                    // the host's locale.
                    pResults["average_ping" + idx] = ingests[id].average.ToString();
                    pResults["jitter" + idx] = ingests[id].jitter.ToString();
                    pResults["count" + idx] = ingests[id].count.ToString();
                }
                pResults["result_count"] = idx.ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Creates a chat client from the supplied login and connection settings and stores it in
        /// the results as the chat interface. It then attaches the caller's callback and starts the
        /// client; no HTTP call is made here.
        /// </summary>
        public static HRESULT InitChat(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            String username = String.Empty;
            String password = String.Empty;
            String access_token = String.Empty;
            String channel = String.Empty;
            String address = String.Empty;
            String port = String.Empty;
            // Keys are read in order inside one try, so the first indexer read that throws leaves
            // that value and every later one empty; password alone goes through TryGetProperty.
            try
            {
                username = pParams["username"];
                password = pParams.TryGetProperty("password") ?? String.Empty;
                access_token = pParams["access_token"];
                channel = pParams["channel"];
                address = pParams["address"];
                port = pParams["port"];
            }
            catch (Exception e)
            { }
            // A username plus at least one of password or token is required; channel, address and
            // port are not checked here.
            if (username == String.Empty || ((password == String.Empty) && (access_token == String.Empty)))
            {
                return HRESULT.E_INVALIDARG;
            }
            try
            {
                // A token wins over a password when both are given and is sent with the oauth:
                // prefix, e.g. token abc becomes oauth:abc.
                if (access_token != String.Empty)
                {
                    pResults.set_Interface("chat", new TwitchChat(username, "oauth:" + access_token, channel, address, port));
                }
                else
                {
                    pResults.set_Interface("chat", new TwitchChat(username, password, channel, address, port));
                }
            }
            catch (Exception e)
            {
                // Any exception from creating or storing the chat object is reported as
                // E_OUTOFMEMORY.
                return HRESULT.E_OUTOFMEMORY;
            }
            // The callback is attached before Start, so it is in place when the client begins. If
            // reading it throws, E_INVALIDARG is returned with the chat object already stored but
            // not started.
            try
            {
                (pResults.get_Interface("chat") as TwitchChat).Callback = pParams.get_Interface("callback") as IXSplitServicesChatCallback;
            }
            catch (Exception e)
            {
                return HRESULT.E_INVALIDARG;
            }
            (pResults.get_Interface("chat") as TwitchChat).Start();
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Lists the chat rooms the token's user belongs to and flattens each membership with its
        /// server list. The token goes in the query string, and no Client-ID or Accept header is
        /// sent.
        /// </summary>
        public static HRESULT GetRoomMemberships(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            //Get parameters
            String access_token = String.Empty;
            try
            {
                access_token = pParams["access_token"];
            }
            catch (Exception e)
            { }
            if (access_token == String.Empty)
            {
                return HRESULT.E_INVALIDARG;
            }
            //Build HTTP request
            WebRequest internal_request = WebRequest.Create("https://chatdepot.twitch.tv/room_memberships?oauth_token=" + Uri.EscapeDataString(access_token ?? String.Empty));
            internal_request.Method = "GET";
            //Send request
            WebResponse response = internal_request.GetResponse();
            //Return response headers
            pResults["responseHeader"] = response.Headers.ToString();
            //Read response content
            using (Stream responseStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(responseStream))
                pResults["responseContent"] = sr.ReadToEnd();
            //Return response code
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();
            // Counts memberships written, 1-based as in the other list methods.
            int idx = 0;
            try
            {
                JToken root = JToken.Parse(pResults["responseContent"]);
                // memberships must be an array; anything else throws and returns S_FALSE.
                JToken[] children = ((JArray)(root["memberships"])).ToArray();

                for (int id = 0; id < children.Length; id++)
                {
                    idx++;
                    // Each entry reads irc_channe, owner_id, display_name and servers from its
                    // nested room object; a missing field ends the loop with S_FALSE.
                    pResults["room-irc_channe" + idx] = children[id]["room"]["irc_channe"].ToString();
                    pResults["room-owner_id" + idx] = children[id]["room"]["owner_id"].ToString();
                    pResults["room-display_name" + idx] = children[id]["room"]["display_name"].ToString();
                    // servers must itself be an array; room-server_countN records how many server
                    // keys follow for room N.
                    JToken[] serverChildren = ((JArray)(children[id]["room"]["servers"])).ToArray();
                    pResults["room-server_count" + idx] = serverChildren.Length.ToString();
                    for (int sIdx = 0; sIdx < serverChildren.Length; sIdx++)
                    {
                        // Server keys carry two indexes, server first and room second, e.g. the
                        // second server of the first room is room-server_2_1; each value is the
                        // server's JToken text.
                        pResults["room-server_" + (sIdx+1).ToString() + "_" + idx] = serverChildren[sIdx].ToString();
                    }
                    // The membership flags sit on the entry itself, not on its room object.
                    pResults["is_owner" + idx] = children[id]["is_owner"].ToString();
                    pResults["is_mod" + idx] = children[id]["is_mod"].ToString();
                    pResults["is_confirmed" + idx] = children[id]["is_confirmed"].ToString();
                    pResults["is_banned" + idx] = children[id]["is_banned"].ToString();
                    pResults["created_at" + idx] = children[id]["created_at"].ToString();
                }
                // As with the ingest list, result_count appears only if every membership parsed.
                pResults["result_count"] = idx.ToString();
            }
            catch (Exception e)
            {
                return HRESULT.S_FALSE;
            }
            return HRESULT.S_OK;
        }
    }
}
