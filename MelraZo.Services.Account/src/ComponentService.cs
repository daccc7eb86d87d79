/*
 * Detects and downloads codec libraries described by a dependency list, which is fetched once from
 * the configured server. DetectComponent and StartDownloadComponent both call Init first; Init
 * fills the shared dicInfos cache through GetDependencyList when the requested type is missing.
 * They then pass name, folder, version and MD5 to the diagnoser. X264 is handled as a pair with
 * X264_64: both must match for detection, and both are downloaded together. Progress and outcome
 * are published as ComponentDownlaodInfoChangedEvent. CreateRequest signs every request parameter
 * with HMAC-SHA256.
 */
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Services.Account.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Linq;

namespace MelraZo.Services.Account
{
    using System.IO;
    using System.Net;
    using System.Net.Http.Headers;
    using System.Reflection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The shared creation policy gives one instance per composition container, so dicInfos is
    /// filled once and reused by every importer.
    /// </summary>
    [Export(typeof(IComponentService))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class ComponentService : IComponentService
    {
        /// <summary>
        /// Key for the signature that CreateRequest puts in the Authorization header.
        /// </summary>
        readonly System.Security.Cryptography.HMACSHA256 _hmacsha256 = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes("<hmac-key>"));
        /// <summary>
        /// Cache keyed by component type; GetDependencyList adds all three entries together, and
        /// nothing here removes them.
        /// </summary>
        Dictionary<ComponentTypes, ComponentDiagnoseInfo> dicInfos;
        string _server;
        string _apiVersion;
        public ComponentService()
        {
            dicInfos = new Dictionary<ComponentTypes, ComponentDiagnoseInfo>();
            var setting = Properties.Settings.Default;
            _server = setting.Server;
            _apiVersion = setting.APIVersion;
        }

        /// <summary>
        /// OpenH264 needs its single library to match. X264 needs X264 and then X264_64 to match,
        /// and the second check is skipped when the first fails. Any other type returns false.
        /// </summary>
        public async Task<bool> DetectComponent(ComponentTypes component)
        {
            if (component == ComponentTypes.OpenH264)
            {
                return await InnerDetectComponent(component);
            }
            else if (component == ComponentTypes.X264)
            {
                var result = await InnerDetectComponent(ComponentTypes.X264);
                if (result)
                {
                    result = await InnerDetectComponent(ComponentTypes.X264_64);
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Failures before the download starts are reported as a Failed event rather than thrown;
        /// later states arrive through the diagnoser's events.
        /// </summary>
        public async Task StartDownloadComponent(ComponentTypes component)
        {
            try
            {
                await Init(component);
            }
            catch (Exception ex)
            {
                LogService.Error("Download component error, init failed:" + component.ToString() + " " + ex.StackTrace + ex.Message);
                RaiseDownloadInfoChangedEvent(0, component, ComponentDownloadStatus.Failed);
                return;
            }
            var info = dicInfos[component];

            var componentsDiagnose = ComponentsDiagnoser.ComponentFactory.GetComponentsDiagnose();
            // Progress is a whole percent; for example, 512 of 2048 bytes transferred gives 25.
            componentsDiagnose.DownloadProcessChanged += (s, o) => RaiseDownloadInfoChangedEvent((int)(o.TotalTransferedSize * 100d / o.TotalSize), component, ComponentDownloadStatus.Downloading);
            componentsDiagnose.DownloadCompleted += (s, o) =>
            {
                if (o.Status == ComponentsDiagnoser.DownloadStatus.FailCompleted)
                {
                    // Only the first entry of Downlist is written to the log.
                    LogService.Error("DownloadComponent error: filePath:" + component.ToString() + " error: " + o.Downlist[0].Error.ToString());
                    RaiseDownloadInfoChangedEvent(0, component, ComponentDownloadStatus.Failed);
                }
                if(o.Status == ComponentsDiagnoser.DownloadStatus.SuccessCompleted)
                {
                    RaiseDownloadInfoChangedEvent(0, component, ComponentDownloadStatus.Success);
                }
            };
            // Maps the type string set in GetDependencyList to the diagnoser's enum; an
            // unrecognised string keeps Normal.
            ComponentsDiagnoser.DownloadFileType downloadType = ComponentsDiagnoser.DownloadFileType.Normal;
            if(string.Equals(info.DownloadFileType,"ZIP"))
            {
                downloadType = ComponentsDiagnoser.DownloadFileType.Zip;
            }
            else if(string.Equals(info.DownloadFileType, "BZ2"))
            {
                downloadType = ComponentsDiagnoser.DownloadFileType.Bz2;
            }
            else if(string.Equals(info.DownloadFileType, "Encrypt"))
            {
                downloadType = ComponentsDiagnoser.DownloadFileType.Encrypt;
            }
            try
            {
                componentsDiagnose.DownloadDll(info.Name, info.DownloadUri, info.FileDir, info.Version, info.MD5, downloadType);
                // X264 also fetches X264_64 through the same diagnoser with X264's download type.
                // Its entry is already cached because GetDependencyList adds all three together.
                if (component == ComponentTypes.X264)
                {
                    ComponentDiagnoseInfo componentDiagnose = dicInfos[ComponentTypes.X264_64];
                    componentsDiagnose.DownloadDll(componentDiagnose.Name, componentDiagnose.DownloadUri, componentDiagnose.FileDir, componentDiagnose.Version, componentDiagnose.MD5, downloadType);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("DownloadDll failed" + ex.Message + ex.StackTrace);
                RaiseDownloadInfoChangedEvent(0, component, ComponentDownloadStatus.Failed);
            }
        }

        /// <summary>
        /// Fetches the list only when the type is missing. If it is still missing afterwards, for
        /// example after a non-200 reply or a reply without exactly four top-level properties, Init
        /// throws so that callers log and report failure.
        /// </summary>
        async Task Init(ComponentTypes component)
        {
            if (!dicInfos.ContainsKey(component))
            {
                await GetDependencyList();
                if (!dicInfos.ContainsKey(component))
                {
                    LogService.Error("Dependency list is null");
                    throw new Exception("Dependency list is null");
                }
            }
        }
        async Task<bool> InnerDetectComponent(ComponentTypes component)
        {
            try
            {
                await Init(component);
            }
            catch (Exception ex)
            {
                LogService.Error("InnerDetectComponent  error, init failed:" + component.ToString() + " " + ex.StackTrace + ex.Message);
                return false;
            }
            var componentsDiagnose = ComponentsDiagnoser.ComponentFactory.GetComponentsDiagnose();
            var info = dicInfos[component];
            // Relative path to the library: the name alone, or folder and name joined with a
            // backslash, such as x64 plus the name for X264_64.
            string componentPath;
            if (string.IsNullOrEmpty(info.FileDir))
            {
                componentPath = info.Name;
            }
            else
            {
                componentPath = info.FileDir + "\\" + info.Name;
            }
            ComponentsDiagnoser.DetectResults result = componentsDiagnose.DetectDll(componentPath, info.Version, info.MD5);
            LogService.Info("InnerDetectComponent: path:" + info.Name + " result:" + result.ToString());
            // Any result other than Match counts as not present.
            return result == ComponentsDiagnoser.DetectResults.Match;
        }

        /// <summary>
        /// Returns without publishing when the event service has no event of this type.
        /// </summary>
        void RaiseDownloadInfoChangedEvent(int progress, ComponentTypes component, ComponentDownloadStatus status)
        {
            var ev = EventService.GetEvent<ComponentDownlaodInfoChangedEvent>();
            var progressInfo = new ComponentDownloadInfo();
            progressInfo.ComponentType = component;
            progressInfo.DownloadProgress = progress;
            progressInfo.Status = status;
            if (ev == null)
                return;
            ev.Publish(progressInfo);
        }

        /// <summary>
        /// The routing value r (api_&lt;version&gt;/&lt;path&gt;), the timezone hours and the entry
        /// assembly version go into urlParams if given, else bodyParams, else a new urlParams, so a
        /// caller's dictionary is modified. URL parameters are appended URL-encoded after _server
        /// and Constants.CharQuestion; body parameters become an encoded form body.
        /// </summary>
        HttpRequestMessage CreateRequest(string path, HttpMethod method, Dictionary<string, object> urlParams, Dictionary<string, object> bodyParams)
        {
            var str = "timezoneOffset";
            // span.Hours keeps only whole hours, so an offset of +05:30 is sent as 5.
            TimeSpan span = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            KeyValuePair<string, object> restParam = new KeyValuePair<string, object>("r", string.Format("api_{0}/{1}", _apiVersion, path));
            KeyValuePair<string, object> hours = new KeyValuePair<string, object>(str, span.Hours);
            KeyValuePair<string, object> version = new KeyValuePair<string, object>("version", Assembly.GetEntryAssembly().GetName().Version);

            if (urlParams != null)
            {
                urlParams.Add(restParam.Key, restParam.Value);
                urlParams.Add(hours.Key, hours.Value);
                urlParams.Add(version.Key, version.Value);
            }
            else if (bodyParams != null)
            {
                bodyParams.Add(restParam.Key, restParam.Value);
                bodyParams.Add(hours.Key, hours.Value);
                bodyParams.Add(version.Key, version.Value);
            }
            else
            {
                urlParams = new Dictionary<string, object>();
                urlParams.Add(restParam.Key, restParam.Value);
                urlParams.Add(hours.Key, hours.Value);
                urlParams.Add(version.Key, version.Value);
            }
            List<KeyValuePair<string, object>> keys = new List<KeyValuePair<string, object>>();
            StringBuilder builder = new StringBuilder();
            builder.Append(_server);
            if (urlParams != null)
            {
                builder.Append(Constants.CharQuestion);
                builder.Append(CreateHttpParameters(urlParams, true));
                foreach (var pair in urlParams)
                {
                    keys.Add(pair);
                }
            }
            HttpContent httpContent = null;
            if (bodyParams != null)
            {
                httpContent = new StringContent(CreateHttpParameters(bodyParams, true), Encoding.UTF8, "application/x-www-form-urlencoded");
                foreach (var pair in bodyParams)
                {
                    keys.Add(pair);
                }
            }
            // The signature covers every URL and body pair, sorted by key and joined unencoded by
            // CreateHttpParameters. The HMAC-SHA256 digest is written as 64 lowercase hex
            // characters and becomes the Authorization header value.
            var sortParams = keys.OrderBy(p => p.Key);
            var tmpKey = CreateHttpParameters(sortParams, false);
            var hash = _hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(tmpKey));
            StringBuilder sbKey = new StringBuilder();
            foreach (var b in hash)
            {
                sbKey.Append(b.ToString("x2"));
            }

            HttpRequestMessage request = new HttpRequestMessage(method, builder.ToString());
            request.Headers.Add("Authorization", sbKey.ToString());
            request.Headers.Accept.ParseAdd("text/json, application/json");
            request.Headers.UserAgent.ParseAdd("MelraZo");
            if (httpContent != null)
            {
                request.Content = httpContent;
            }
            return request;
        }

        /// <summary>
        /// Joins the pairs with Constants.CharEqual and Constants.CharAnd, then removes the
        /// trailing separator. Null values become empty strings and non-strings their ToString
        /// text. Callers here always pass at least the three added entries.
        /// </summary>
        string CreateHttpParameters(IEnumerable<KeyValuePair<string, object>> parameters, bool isEnableUrlEncode)
        {
            StringBuilder sb = new StringBuilder();
            string value = null;
            foreach (var p in parameters)
            {
                sb.Append(p.Key);
                sb.Append(Constants.CharEqual);
                if (p.Value != null)
                {
                    value = p.Value is string ? p.Value as string : p.Value.ToString();
                }
                else
                {
                    value = string.Empty;
                }
                if (isEnableUrlEncode)
                {
                    value = UrlEncode(value);
                }
                sb.Append(value);
                sb.Append(Constants.CharAnd);
            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// Strings of up to 32766 characters are escaped in one call. Longer ones are escaped in
        /// slices of that size and concatenated; 70000 characters, for example, go as 32766, 32766
        /// and 4468.
        /// </summary>
        string UrlEncode(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("input");
            }

            if (s.Length <= 32766)
            {
                return Uri.EscapeDataString(s);
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder(s.Length * 2);
                int positionInValue = 0;
                while (positionInValue < s.Length)
                {
                    int subValueLength = Math.Min(s.Length - positionInValue, 32766);
                    string subValue = s.Substring(positionInValue, subValueLength);
                    stringBuilder.Append(Uri.EscapeDataString(subValue));
                    positionInValue += subValue.Length;
                }

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Requests the dependency list with a GET and decompresses gzip or deflate replies
        /// automatically.
        /// </summary>
        async Task GetDependencyList()
        {
            HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
            var request = CreateRequest("getDependencyList", HttpMethod.Get, null, null);
            var response = await client.SendAsync(request);
            var strResult = await response.Content.ReadAsStringAsync();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var json = JObject.Parse(strResult);
                // Only a reply with exactly four top-level properties is used, and of these
                // Openh264, X264 and X264_64 are read. Any other count adds nothing, and Init then
                // reports an error.
                if (json.Count == 4)
                {
                    JToken openh264 = json["Openh264"];
                    var openh264Info = FillInfo(openh264);
                    openh264Info.Type = ComponentTypes.OpenH264;
                    // These strings select Bz2 and Encrypt in StartDownloadComponent's mapping.
                    openh264Info.DownloadFileType = "BZ2";
                    dicInfos.Add(ComponentTypes.OpenH264, openh264Info);

                    JToken x264 = json["X264"];
                    var x264Info = FillInfo(x264);
                    x264Info.Type = ComponentTypes.X264;
                    x264Info.DownloadFileType = "Encrypt";
                    dicInfos.Add(ComponentTypes.X264, x264Info);

                    JToken x64264 = json["X264_64"];
                    var x64264Info = FillInfo(x64264);
                    x64264Info.Type = ComponentTypes.X264_64;
                    x64264Info.DownloadFileType = "Encrypt";
                    // InnerDetectComponent looks for this library under the x64 subfolder.
                    x64264Info.FileDir = "x64";
                    dicInfos.Add(ComponentTypes.X264_64, x64264Info);
                }
            }
            else
            {
                LogService.Error("Get Dependency list from maxine api failed:" + response.StatusCode.ToString());
            }
        }

        /// <summary>
        /// Rejects names that are empty, ".", ".." or not a bare file name, such as "sub\a.dll",
        /// whose Path.GetFileName is "a.dll". The InvalidDataException propagates out of Init to
        /// the caller's catch.
        /// </summary>
        ComponentDiagnoseInfo FillInfo(JToken info)
        {
            string name = info["Name"].ToString();
            if (string.IsNullOrEmpty(name) || name == "." || name == ".." || !string.Equals(Path.GetFileName(name), name, StringComparison.Ordinal))
            {
                LogService.Error("Invalid component name in dependency list: " + name);
                throw new InvalidDataException("Invalid component name in dependency list");
            }
            return new ComponentDiagnoseInfo
            {
                Name = name,
                MD5 = info["MD5"].ToString(),
                Version = info["Version"].ToString(),
                DownloadUri = info["DownLoadUrl"].ToString()
            };
        }
    }
}
