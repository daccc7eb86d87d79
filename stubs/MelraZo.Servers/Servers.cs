// Stand-in for the maker's servers that the settings point at this machine, other than the deals API (MelraZo.DealsServer):
// the analytics collector (GoogleAnalyticsEndpoint, 8791), install statistics (StatsBaseURL, 8792), social uploads
// (SNS.UploadServer, 8793), the data capture upload (MelraZo.Modules.DataTracking.S3Avro S3AvroUploadHost, 8794: token, upload address, file), the Pro
// channel controller (MelraZo.Services.Account ProChannelServer, 8621), the account service's server for the encoder components (MelraZo.Services.Account Server,
// 8622) and the installer's manifest server (Ixtelin.DalveLioApp ManifestServerUrl, 8765). Only the routes the clients call. What arrives
// is kept under the folder given; answers come from what arrived or what the folder holds. Signed requests (install
// statistics, components list) must carry the HMAC-SHA256 the client computes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.BZip2;
using Newtonsoft.Json.Linq;

namespace MelraZo.Servers
{
    public class Servers : IDisposable
    {
        /// <summary>The key Ixtelin.Evnelia.InstallStats Program.SendStatsRequest signs the statistics path with.</summary>
        public const string StatsSigningKey = "HMAC_KEY_PLACEHOLDER";
        /// <summary>The key MelraZo.Services.Account ComponentService.CreateRequest signs its parameters with.</summary>
        public const string ComponentsSigningKey = "<hmac-key>";
        /// <summary>The client credentials MelraZo.Modules.DataTracking.S3Avro S3AvroService hands the data capture service.</summary>
        public const string TrackingClientId = "<CLIENT_ID>";
        public const string TrackingClientSecret = "<CLIENT_SECRET>";

        public const int AnalyticsPort = 8791, StatsPort = 8792, SocialPort = 8793, TrackingPort = 8794;
        public const int ProChannelPort = 8621, AccountPort = 8622, InstallerPort = 8765;

        /// <summary>The components MelraZo.Services.Account ComponentService reads from the list; Openh264 is downloaded as bzip2.</summary>
        private static readonly string[] ComponentKeys = { "Openh264", "X264", "X264_64" };
        private static readonly string[] Sites = { "youtube", "facebook", "twitter", "imgur" };
        private static readonly string[] SocialKinds = { "picture", "video", "text" };
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> _uploads = new Dictionary<string, string[]>();
        private readonly string _publishKey = NewId();
        private readonly string _subscribeKey = NewId();
        private Thread _thread;

        public Servers(string folder)
        {
            Folder = Path.GetFullPath(folder);
            foreach (var port in new[] { AnalyticsPort, StatsPort, SocialPort, TrackingPort, ProChannelPort, AccountPort, InstallerPort })
                _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Folder { get; }

        public IEnumerable<string> Prefixes => _listener.Prefixes;

        public void Start()
        {
            Directory.CreateDirectory(Folder);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "Servers" };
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

        private class Answer
        {
            public int Status = 200;
            public string Type = "text/plain";
            public byte[] Body;
        }

        private void Handle(HttpListenerContext context)
        {
            Answer answer;
            try { answer = Route(context.Request) ?? Text(404, "Unknown route."); }
            catch (Exception ex) { answer = Text(500, ex.Message); }
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url, answer.Status);
            try
            {
                context.Response.StatusCode = answer.Status;
                context.Response.ContentType = answer.Type;
                context.Response.ContentLength64 = answer.Body.Length;
                context.Response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        private Answer Route(HttpListenerRequest request)
        {
            var path = new Uri(request.Url, request.RawUrl).AbsolutePath; // as sent: under Mono request.Url holds it unescaped
            var method = request.HttpMethod;
            switch (request.Url.Port)
            {
                case AnalyticsPort:
                    return path == "/collect" && method == "POST" ? Hit(request) : null;
                case StatsPort:
                    return path == "/installstat" && method == "GET" ? InstallStat(request) : null;
                case SocialPort:
                    return method == "POST" ? Social(request, path.Trim('/').Split('/')) : null;
                case TrackingPort:
                    if (path == "/auth/token/" && method == "POST") return IssueToken(request);
                    if (path == "/api/upload_uri/" && method == "GET") return UploadAddress(request);
                    return path.StartsWith("/upload/", StringComparison.Ordinal) && method == "PUT" ? Upload(request, path.Substring(8)) : null;
                case ProChannelPort:
                    return path == "/channel" && method == "POST" ? Channel(request) : null;
                case AccountPort:
                    if (path == "/" && method == "GET") return Components(request);
                    return path.StartsWith("/components/", StringComparison.Ordinal) ? ComponentFile(path.Substring(12).Split('/')) : null;
                case InstallerPort:
                    if (path == "/dalvelio/manifest.xml") return Manifest(request);
                    return path.StartsWith("/dalvelio/", StringComparison.Ordinal) ? InstallerFile(path.Substring(10)) : null;
            }
            return null;
        }

        /// <summary>A Measurement Protocol hit (POST body), one line in hits/collect.log.</summary>
        private Answer Hit(HttpListenerRequest request)
        {
            Append("hits/collect.log", ReadText(request));
            return Text(200, string.Empty);
        }

        /// <summary>GET /installstat?action=..&amp;oldversion=..&amp;version=..&amp;uuid=.., signed over that path and query as the client built it (unescaped); one line in stats/installstat.log.</summary>
        private Answer InstallStat(HttpListenerRequest request)
        {
            if (!string.Equals(HexHmac(StatsSigningKey, Uri.UnescapeDataString(request.RawUrl)), request.Headers["Authorization"], StringComparison.Ordinal))
                return Text(401, "Invalid signature.");
            Append("stats/installstat.log", request.RawUrl.Substring(request.RawUrl.IndexOf('?') + 1));
            return Text(200, string.Empty);
        }

        /// <summary>POST /&lt;site&gt;/&lt;picture|video|text&gt;: kept under sns/&lt;site&gt;/&lt;kind&gt;/ (with its description and a video's title); answers the key it is kept by.</summary>
        private Answer Social(HttpListenerRequest request, string[] parts)
        {
            if (parts.Length != 2 || !Sites.Contains(parts[0]) || !SocialKinds.Contains(parts[1])) return null;
            var id = NewId();
            var dir = Path.Combine("sns", parts[0], parts[1]);
            if (parts[1] == "text")
            {
                Save(Path.Combine(dir, id + ".txt"), ReadBytes(request));
                return Text(200, id);
            }
            var form = ReadForm(request);
            KeyValuePair<string, byte[]> file, description, title;
            if (!form.TryGetValue("file", out file)) return Text(400, "No file.");
            Save(Path.Combine(dir, id, SafeName(file.Key)), file.Value);
            if (form.TryGetValue("description", out description)) Save(Path.Combine(dir, id, "description.txt"), description.Value);
            if (form.TryGetValue("title", out title)) Save(Path.Combine(dir, id, "title.txt"), title.Value);
            return Text(200, id);
        }

        /// <summary>POST /auth/token/ with the client credentials, uid and user token: a new access token for that uid.</summary>
        private Answer IssueToken(HttpListenerRequest request)
        {
            var form = ParseQuery("?" + ReadText(request));
            if (Get(form, "client_id") != TrackingClientId || Get(form, "client_secret") != TrackingClientSecret
                || Get(form, "uid").Length == 0 || Get(form, "token").Length == 0)
                return Json(401, new JObject { ["error"] = "invalid_client" });
            var token = NewId();
            lock (_lock) _tokens[token] = Get(form, "uid");
            return Json(200, new JObject { ["access_token"] = token, ["token_type"] = "bearer" });
        }

        /// <summary>GET /api/upload_uri/?file_name=.. with an issued token: an address on this server for that one file.</summary>
        private Answer UploadAddress(HttpListenerRequest request)
        {
            string uid;
            lock (_lock) _tokens.TryGetValue(Bearer(request), out uid);
            if (uid == null) return Json(401, new JObject { ["error"] = "invalid_token" });
            var fileName = Get(ParseQuery(request.RawUrl), "file_name");
            if (fileName.Length == 0) return Json(400, new JObject { ["error"] = "no file_name" });
            var id = NewId();
            lock (_lock) _uploads[id] = new[] { uid, fileName };
            return Json(200, new JObject { ["upload_uri"] = Base(request) + "/upload/" + id });
        }

        /// <summary>PUT to an issued upload address: the file, kept as tracking/&lt;uid&gt;/&lt;upload id&gt;/&lt;file name&gt;.</summary>
        private Answer Upload(HttpListenerRequest request, string id)
        {
            string[] upload;
            lock (_lock)
            {
                if (!_uploads.TryGetValue(id, out upload)) return null;
                _uploads.Remove(id);
            }
            Save(Path.Combine("tracking", SafeName(upload[0]), id, SafeName(upload[1])), ReadBytes(request));
            return Text(200, string.Empty);
        }

        /// <summary>
        /// POST /channel (client_id, mac_address) with the user's bearer token: the user's channel, keyed by the token. The
        /// announcement is kept in channel/&lt;channel&gt;.log; the answer also lists the addresses announced there so far.
        /// </summary>
        private Answer Channel(HttpListenerRequest request)
        {
            var token = Bearer(request);
            if (token.Length == 0) return Json(401, new JObject { ["error"] = "invalid_token" });
            var form = ParseQuery("?" + ReadText(request));
            var mac = Get(form, "mac_address");
            if (mac.Length == 0) return Json(400, new JObject { ["error"] = "no mac_address" });
            string channel;
            using (var sha = SHA256.Create()) channel = "pro-" + Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(token))).Substring(0, 16);
            var log = Path.Combine("channel", channel + ".log");
            Append(log, mac + "\t" + Get(form, "client_id"));
            string[] lines;
            lock (_lock) lines = File.ReadAllLines(Path.Combine(Folder, log));
            return Json(200, new JObject
            {
                ["channel"] = channel,
                ["auth_key"] = NewId(),
                ["publish_key"] = _publishKey,
                ["subscribe_key"] = _subscribeKey,
                ["pubsub_provider"] = "pubnub",
                ["occupants"] = new JArray(lines.Select(l => l.Split('\t')[1]).Distinct()),
            });
        }

        /// <summary>
        /// GET /?r=api_{v}/getDependencyList&amp;..., signed like MelraZo.Services.Account ComponentService signs: the components held under
        /// components/&lt;Openh264|X264|X264_64&gt;/ (one DLL each), with their MD5, file version and download address.
        /// </summary>
        private Answer Components(HttpListenerRequest request)
        {
            var pars = ParseQuery(request.RawUrl);
            if (!Regex.IsMatch(Get(pars, "r"), "^api_[^/]+/getDependencyList$")) return null;
            if (!string.Equals(HexHmac(ComponentsSigningKey, string.Join("&", pars.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value))),
                request.Headers["Authorization"], StringComparison.Ordinal))
                return Json(200, new JObject { ["Code"] = 10001 });
            var answer = new JObject { ["Code"] = 1 };
            foreach (var key in ComponentKeys)
            {
                var dir = Path.Combine(Folder, "components", key);
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
                if (file == null) continue;
                answer[key] = new JObject
                {
                    ["Name"] = Path.GetFileName(file),
                    ["MD5"] = FileMd5(file),
                    ["Version"] = System.Diagnostics.FileVersionInfo.GetVersionInfo(file).FileVersion ?? string.Empty,
                    ["DownLoadUrl"] = Base(request) + "/components/" + key + "/" + Uri.EscapeDataString(Path.GetFileName(file)),
                };
            }
            return Json(200, answer);
        }

        /// <summary>GET /components/&lt;key&gt;/&lt;name&gt;: the DLL, bzip2-compressed for Openh264 as the client unpacks it.</summary>
        private Answer ComponentFile(string[] parts)
        {
            if (parts.Length != 2 || !ComponentKeys.Contains(parts[0])) return null;
            var file = Path.Combine(Folder, "components", parts[0], SafeName(Uri.UnescapeDataString(parts[1])));
            if (!File.Exists(file)) return null;
            var answer = new Answer { Type = "application/octet-stream", Body = File.ReadAllBytes(file) };
            if (parts[0] == "Openh264")
            {
                using (var input = new MemoryStream(answer.Body))
                using (var output = new MemoryStream())
                {
                    BZip2.Compress(input, output, false, 9);
                    answer.Body = output.ToArray();
                }
            }
            return answer;
        }

        /// <summary>
        /// GET /dalvelio/manifest.xml: installer/product.xml (a Product element: Name, Version, Executable, Description) with a
        /// Module for every other file in installer/ (named after the file, at the product's version, with its MD5).
        /// </summary>
        private Answer Manifest(HttpListenerRequest request)
        {
            var dir = Path.Combine(Folder, "installer");
            var productFile = Path.Combine(dir, "product.xml");
            if (!File.Exists(productFile)) return Text(404, "No installer/product.xml.");
            var product = XElement.Load(productFile);
            product.Elements("Modules").Remove();
            var modules = new XElement("Modules");
            foreach (var file in Directory.GetFiles(dir).Where(f => f != productFile).OrderBy(f => f, StringComparer.Ordinal))
            {
                var name = Path.GetFileName(file);
                modules.Add(new XElement("Module",
                    new XAttribute("Name", Path.GetFileNameWithoutExtension(name)),
                    new XAttribute("Version", (string)product.Attribute("Version") ?? string.Empty),
                    new XAttribute("Url", Base(request) + "/dalvelio/" + Uri.EscapeDataString(name)),
                    new XAttribute("Md5", FileMd5(file)),
                    new XAttribute("FileName", name)));
            }
            product.Add(modules);
            return new Answer { Type = "text/xml", Body = Encoding.UTF8.GetBytes(product.ToString()) };
        }

        /// <summary>GET /dalvelio/&lt;file&gt;: a module file held in installer/.</summary>
        private Answer InstallerFile(string name)
        {
            var file = Path.Combine(Folder, "installer", SafeName(Uri.UnescapeDataString(name)));
            return File.Exists(file) ? new Answer { Type = "application/octet-stream", Body = File.ReadAllBytes(file) } : null;
        }

        /// <summary>The fields of a multipart/form-data body by name: file name (empty for plain fields) and bytes.</summary>
        private static Dictionary<string, KeyValuePair<string, byte[]>> ReadForm(HttpListenerRequest request)
        {
            var boundary = "--" + Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
            var fields = new Dictionary<string, KeyValuePair<string, byte[]>>();
            foreach (var part in Latin1.GetString(ReadBytes(request)).Split(new[] { boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var headers = part.Substring(0, split);
                var content = part.Substring(split + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal)) content = content.Substring(0, content.Length - 2);
                var name = Regex.Match(headers, "[;\\s]name=\"?([^\";\\r\\n]*)").Groups[1].Value;
                var fileNameStar = Regex.Match(headers, "filename\\*=utf-8''([^;\\s]*)", RegexOptions.IgnoreCase);
                var fileName = fileNameStar.Success ? Uri.UnescapeDataString(fileNameStar.Groups[1].Value)
                    : Regex.Match(headers, "filename=\"?([^\";\\r\\n]*)").Groups[1].Value;
                fields[name] = new KeyValuePair<string, byte[]>(fileName, Latin1.GetBytes(content));
            }
            return fields;
        }

        /// <summary>Query of a raw URL (or "?" + a form body), each value unescaped once.</summary>
        private static Dictionary<string, string> ParseQuery(string rawUrl)
        {
            var pars = new Dictionary<string, string>();
            var index = rawUrl.IndexOf('?');
            if (index < 0) return pars;
            foreach (var part in rawUrl.Substring(index + 1).Split('&'))
            {
                if (part.Length == 0) continue;
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString((eq < 0 ? part : part.Substring(0, eq)).Replace('+', ' '));
                pars[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return pars;
        }

        private static string Get(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static string Bearer(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? string.Empty;
            return header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring(7).Trim() : string.Empty;
        }

        private static string Base(HttpListenerRequest request)
        {
            return request.Url.GetLeftPart(UriPartial.Authority);
        }

        private static byte[] ReadBytes(HttpListenerRequest request)
        {
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static string ReadText(HttpListenerRequest request)
        {
            return Encoding.UTF8.GetString(ReadBytes(request));
        }

        /// <summary>Appends a line (UTC time, tab, text) to a file under the folder.</summary>
        private void Append(string relative, string text)
        {
            var path = Path.Combine(Folder, relative);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, DateTime.UtcNow.ToString("o") + "\t" + text + Environment.NewLine);
            }
        }

        private void Save(string relative, byte[] data)
        {
            var path = Path.Combine(Folder, relative);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
            }
        }

        /// <summary>The last part of a name given by a client, so nothing is written outside the folder.</summary>
        private static string SafeName(string name)
        {
            name = Path.GetFileName((name ?? string.Empty).Replace('\\', '/'));
            return name.Length == 0 || name == ".." ? "_" : name;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Lower-case hex HMAC-SHA256 of the UTF-8 text.</summary>
        private static string HexHmac(string key, string text)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string FileMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
                return Hex(md5.ComputeHash(stream));
        }

        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        private static Answer Text(int status, string text)
        {
            return new Answer { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        private static Answer Json(int status, JObject body)
        {
            return new Answer { Status = status, Type = "application/json", Body = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None)) };
        }
    }
}
