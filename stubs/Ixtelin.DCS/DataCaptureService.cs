// Stand-in for the maker's data capture library (Ixtelin.DCS, not shipped), written from its callers in
// MelraZo.Modules.DataTracking.S3Avro: Avro container files with header metadata (Apache.Avro does the
// encoding), and the upload of a file to the data capture server named by AppConfig: a client token
// from OAuthUrl, an upload address from S3ApiUrl, then the file is PUT there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Avro.File;
using Avro.Generic;
using Avro.Specific;
using Newtonsoft.Json.Linq;

namespace Ixtelin.DCS
{
    public class AppConfig
    {
        public string Host { get; set; }
        public string S3ApiUrl { get; set; }
        public string ClientSerect { get; set; }
        public string ClientId { get; set; }
        public string OAuthUrl { get; set; }
        public string Port { get; set; }
    }

    public class DataCaptureService
    {
        public const string UidMetaKey = "ixtelin.uid";

        private readonly AppConfig _config;
        private readonly string _uid;
        private readonly string _token;

        public DataCaptureService(AppConfig config, string uid, string token)
        {
            _config = config;
            _uid = uid;
            _token = token;
        }

        /// <summary>Writes the records to a new container file at path, with the metas and the user's id in its header.</summary>
        public Task SerializeAvroDataToFileAync<T>(IEnumerable<T> datas, Dictionary<string, string> metas, string path)
        {
            return Task.Run(() =>
            {
                var records = datas.ToList();
                if (records.Count == 0) return;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (records[0] is GenericRecord)
                    Write(new GenericDatumWriter<GenericRecord>(((GenericRecord)(object)records[0]).Schema), records.Cast<GenericRecord>(), metas, path);
                else
                    Write(new SpecificDatumWriter<T>(((ISpecificRecord)records[0]).Schema), records, metas, path);
            });
        }

        private void Write<T>(Avro.Generic.DatumWriter<T> datumWriter, IEnumerable<T> records, Dictionary<string, string> metas, string path)
        {
            using (var writer = DataFileWriter<T>.OpenWriter(datumWriter, path))
            {
                foreach (var meta in metas ?? new Dictionary<string, string>())
                    if (meta.Key != UidMetaKey) writer.SetMeta(meta.Key, meta.Value);
                writer.SetMeta(UidMetaKey, _uid);
                foreach (var record in records)
                    writer.Append(record);
            }
        }

        /// <summary>The header metadata of a container file, without Avro's own entries.</summary>
        public Task<Dictionary<string, string>> GetMetas(string path)
        {
            return Task.Run(() =>
            {
                using (var reader = DataFileReader<GenericRecord>.OpenReader(path))
                {
                    return reader.GetMetaKeys().Where(k => !k.StartsWith("avro.", StringComparison.Ordinal))
                        .ToDictionary(k => k, k => reader.GetMetaString(k));
                }
            });
        }

        public Task<IEnumerable<GenericRecord>> DeserializeAvroDataFromFile(string path)
        {
            return Task.Run(() =>
            {
                using (var reader = DataFileReader<GenericRecord>.OpenReader(path))
                {
                    return (IEnumerable<GenericRecord>)reader.NextEntries.ToList();
                }
            });
        }

        public async Task UploadAvroDataAsync(string path)
        {
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "client_credentials" },
                    { "client_id", _config.ClientId },
                    { "client_secret", _config.ClientSerect },
                    { "uid", _uid },
                    { "token", _token }
                });
                var tokenResponse = await client.PostAsync(ServerUri(_config.OAuthUrl), form);
                tokenResponse.EnsureSuccessStatusCode();
                string accessToken = (string)JObject.Parse(await tokenResponse.Content.ReadAsStringAsync())["access_token"];

                var uriRequest = new HttpRequestMessage(HttpMethod.Get, ServerUri(_config.S3ApiUrl + "?file_name=" + Uri.EscapeDataString(Path.GetFileName(path))));
                uriRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var uriResponse = await client.SendAsync(uriRequest);
                uriResponse.EnsureSuccessStatusCode();
                string uploadUri = (string)JObject.Parse(await uriResponse.Content.ReadAsStringAsync())["upload_uri"];

                var upload = new ByteArrayContent(File.ReadAllBytes(path));
                upload.Headers.ContentType = new MediaTypeHeaderValue("avro/binary");
                var uploadResponse = await client.PutAsync(new Uri(ServerUri(string.Empty), uploadUri), upload);
                uploadResponse.EnsureSuccessStatusCode();
            }
        }

        private Uri ServerUri(string relative)
        {
            var host = new UriBuilder(_config.Host);
            if (!string.IsNullOrEmpty(_config.Port)) host.Port = int.Parse(_config.Port);
            return new Uri(host.Uri, relative);
        }
    }
}
