// Stand-in for the maker's social upload library. The sites' APIs cannot be had, so each client
// posts what it is given to the upload server named by the appSettings key "SNS.UploadServer"
// (e.g. http://127.0.0.1:8793/), at <server>/<site>/<picture|video|text> (a video with its title),
// reporting progress and completion through the same events. With no server set, every post
// completes as failed.
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.SNS
{
    public enum ResultType
    {
        SUCCESS,
        FAILED,
        CANCELED,
    }

    public class HttpSendProgressEventArgs : EventArgs
    {
        public double TotalBytes { get; set; }
        public double BytesTransferred { get; set; }
        public int ProgressPercentage { get; set; }
    }

    public class HttpSendResult : EventArgs
    {
        public ResultType status;
        public string OnlyKey;
        public string strDescription;
        public int nErrorCode;
    }

    public interface ISNSClient
    {
        event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;
        event EventHandler<HttpSendResult> HttpSendComplete;

        void SetAccount(string user, string accessToken, string refreshToken);
        void SetAccount(string user, string accessToken, string accessTokenSecret, string clientKey, string clientSecret);
        void PostPictureBinaryAsync(string path, string description, Stream data, string format);
        void PostPictrueAsync(string path, string description);
        void PostPictrueAsync(string path, byte[] data);
        Task<bool> PostTextAsync(string text);
        void PostVideoBinaryAsync(string path, string title, string description);
        void PostVideoBinaryAsync(string path, string title, string description, string tags, string category);
        void CancelPostPicture();
        void CancelPostVideo();
    }

    public abstract class SNSClientBase : ISNSClient
    {
        public const string UploadServerSetting = "SNS.UploadServer";

        private readonly string _site;
        private CancellationTokenSource _picture = new CancellationTokenSource();
        private CancellationTokenSource _video = new CancellationTokenSource();
        private string _accessToken;

        protected SNSClientBase(string site)
        {
            _site = site;
        }

        public event EventHandler<HttpSendProgressEventArgs> HttpSendProgress;
        public event EventHandler<HttpSendResult> HttpSendComplete;

        public void SetAccount(string user, string accessToken, string refreshToken)
        {
            _accessToken = accessToken;
        }

        public void SetAccount(string user, string accessToken, string accessTokenSecret, string clientKey, string clientSecret)
        {
            _accessToken = accessToken;
        }

        public void PostPictureBinaryAsync(string path, string description, Stream data, string format)
        {
            Post("picture", Path.GetFileNameWithoutExtension(path) + "." + format, null, description, () => data, _picture);
        }

        public void PostPictrueAsync(string path, string description)
        {
            Post("picture", Path.GetFileName(path), null, description, () => File.OpenRead(path), _picture);
        }

        public void PostPictrueAsync(string path, byte[] data)
        {
            Post("picture", "picture.jpg", null, string.Empty, () => new MemoryStream(data), _picture);
        }

        public async Task<bool> PostTextAsync(string text)
        {
            var server = ConfigurationManager.AppSettings[UploadServerSetting];
            if (string.IsNullOrEmpty(server))
            {
                return false;
            }
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(Url(server, "text"), new StringContent(text ?? string.Empty));
                return response.IsSuccessStatusCode;
            }
        }

        public void PostVideoBinaryAsync(string path, string title, string description)
        {
            Post("video", Path.GetFileName(path), title, description, () => File.OpenRead(path), _video);
        }

        public void PostVideoBinaryAsync(string path, string title, string description, string tags, string category)
        {
            Post("video", Path.GetFileName(path), title, description, () => File.OpenRead(path), _video);
        }

        public void CancelPostPicture()
        {
            _picture.Cancel();
            _picture = new CancellationTokenSource();
        }

        public void CancelPostVideo()
        {
            _video.Cancel();
            _video = new CancellationTokenSource();
        }

        private string Url(string server, string kind)
        {
            return server.TrimEnd('/') + "/" + _site + "/" + kind;
        }

        private void Post(string kind, string fileName, string title, string description, Func<Stream> open, CancellationTokenSource cancel)
        {
            var token = cancel.Token;
            Task.Run(async () =>
            {
                var result = new HttpSendResult { status = ResultType.FAILED };
                try
                {
                    var server = ConfigurationManager.AppSettings[UploadServerSetting];
                    if (string.IsNullOrEmpty(server))
                    {
                        throw new InvalidOperationException("No upload server set (" + UploadServerSetting + ").");
                    }
                    using (var data = open())
                    using (var client = new HttpClient())
                    {
                        var content = new MultipartFormDataContent();
                        content.Add(new StringContent(description ?? string.Empty), "description");
                        if (!string.IsNullOrEmpty(title))
                        {
                            content.Add(new StringContent(title), "title");
                        }
                        content.Add(new ProgressContent(data, (done, total) => HttpSendProgress?.Invoke(this, new HttpSendProgressEventArgs
                        {
                            TotalBytes = total,
                            BytesTransferred = done,
                            ProgressPercentage = total > 0 ? (int)(done * 100 / total) : 100,
                        })), "file", fileName);
                        var request = new HttpRequestMessage(HttpMethod.Post, Url(server, kind)) { Content = content };
                        if (!string.IsNullOrEmpty(_accessToken))
                        {
                            request.Headers.Add("Authorization", "Bearer " + _accessToken);
                        }
                        var response = await client.SendAsync(request, token);
                        result.nErrorCode = (int)response.StatusCode;
                        result.strDescription = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            result.status = ResultType.SUCCESS;
                            result.OnlyKey = result.strDescription;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    result.status = ResultType.CANCELED;
                    result.strDescription = "Canceled";
                }
                catch (Exception ex)
                {
                    result.nErrorCode = -1;
                    result.strDescription = ex.Message;
                }
                HttpSendComplete?.Invoke(this, result);
            });
        }

        private class ProgressContent : HttpContent
        {
            private readonly Stream _data;
            private readonly Action<long, long> _progress;

            public ProgressContent(Stream data, Action<long, long> progress)
            {
                _data = data;
                _progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext context)
            {
                var total = _data.CanSeek ? _data.Length - _data.Position : 0;
                var buffer = new byte[65536];
                long done = 0;
                int read;
                while ((read = await _data.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read);
                    done += read;
                    _progress(done, total);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _data.CanSeek ? _data.Length - _data.Position : -1;
                return _data.CanSeek;
            }
        }
    }

    public class YoutubeClient : SNSClientBase
    {
        public YoutubeClient() : base("youtube") { }
    }

    public class FacebookClient : SNSClientBase
    {
        public FacebookClient() : base("facebook") { }
    }

    public class TwitterClient : SNSClientBase
    {
        public TwitterClient() : base("twitter") { }
    }

    public class ImgurClient : SNSClientBase
    {
        public ImgurClient() : base("imgur") { }
    }
}
