/*
 * Wraps one social-network client, chosen by Init from a ThirdpartPlatforms value, and uses it to
 * check, start and end a login through the injected account service and to post pictures, text and
 * video. Init must run first, since it sets both the platform and client fields that every other
 * public method reads; without a client, those methods throw or log and return false. Upload
 * outcomes do not come back through the returned tasks: the client's HttpSendProgress and
 * HttpSendComplete events are relayed as ShareProgressChanged and ShareCompleted. Dispose detaches
 * those handlers again.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using System.IO;
using System.Drawing;
using Ixtelin.SNS;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// NonShared creation means each MEF import receives its own instance, so the platform and
    /// client chosen by Init are not shared between importers.
    /// </summary>
    [Export(typeof(IShareClient))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ShareClient : IShareClient
    {
        public event EventHandler<ShareResult> ShareCompleted;
        public event EventHandler<ShareProgress> ShareProgressChanged;

        /// <summary>
        /// Set by Init and read by every branch that picks platform-specific behaviour, including
        /// the completion handler.
        /// </summary>
        ThirdpartPlatforms platform;
        IThirdpartAccountService service;
        /// <summary>
        /// Stays null until Init matches one of the four supported platforms; the null checks below
        /// rely on this.
        /// </summary>
        ISNSClient client;

        [ImportingConstructor]
        public ShareClient(IThirdpartAccountService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Only detaches the event handlers; the client field stays assigned, so the other methods
        /// still pass their null check afterwards.
        /// </summary>
        public void Dispose()
        {
            if (client == null)
            {
                return;
            }

            client.HttpSendProgress -= Client_HttpSendProgress;
            client.HttpSendComplete -= Client_HttpSendComplete;
        }

        /// <summary>
        /// Reports a stored login without prompting: it fetches the saved account and, if one
        /// exists, loads its tokens into the client so later posts are authenticated.
        /// </summary>
        public async Task<bool> IsLogin()
        {
            try
            {
                if (client == null)
                {
                    // Thrown inside the try, so an uninitialised instance is logged and yields
                    // false rather than an exception.
                    throw new Exception("not init, has no platform");
                }

                ThirdpartAccount account = await service.GetAccountAsync(platform);
                if (account == null)
                {
                    return false;
                }

                // Twitter needs an access token secret plus the client key and secret; the other
                // platforms take an access token and a refresh token.
                if (platform == ThirdpartPlatforms.Twitter)
                {
                    this.client.SetAccount(CommonPaths.CurrentUserAccount, account.AccessToken, account.AccessTokenSecret, account.ClientKey, account.ClientSecret);
                }
                else
                    this.client.SetAccount(CommonPaths.CurrentUserAccount, account.AccessToken, account.RefreshToken);
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error("get IsLogin failed: " + platform.ToString() + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Same token loading as IsLogin, but the account comes from an interactive login through
        /// the service; a null account means the login did not produce one and gives false.
        /// </summary>
        public async Task<bool> Login()
        {
            try
            {
                if (client == null)
                {
                    throw new Exception("not init, has no platform");
                }

                var account = await service.LoginAsync(platform);
                if (account == null)
                {
                    return false;
                }

                if (platform == ThirdpartPlatforms.Twitter)
                {
                    this.client.SetAccount(CommonPaths.CurrentUserAccount, account.AccessToken, account.AccessTokenSecret, account.ClientKey, account.ClientSecret);
                }
                else
                    this.client.SetAccount(CommonPaths.CurrentUserAccount, account.AccessToken, account.RefreshToken);

                return true;
            }
            catch (Exception ex)
            {
                LogService.Error("Login failed" + platform.ToString() + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns true whenever the service call completes; any exception, including the
        /// missing-client one, is logged and turned into false.
        /// </summary>
        public async Task<bool> Logout()
        {
            try
            {
                if (client == null)
                {
                    throw new Exception("not init, has no platform");
                }

                await service.LogoutAsync(platform);
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error("Logout failed:" + platform.ToString() + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// The missing-client check sits outside the try, so it throws directly to the caller.
        /// Platforms other than Facebook, Twitter and Imgur get a null task rather than a completed
        /// one.
        /// </summary>
        public Task SharePicture(string FullPath, string description)
        {
            if (client == null)
            {
                throw new Exception("not init, has no platform");
            }

            try
            {
                if (platform == ThirdpartPlatforms.Facebook)
                {
                    // Facebook gets a binary upload: BMP and JPEG files are re-encoded to PNG in
                    // memory and sent with format "png", while any other format is sent as its raw
                    // file bytes with the extension taken from the path.
                    return Task.Run(() =>
                    {
                        ImageFormat formatOfImage = ImageConvertSpirit.CheckFormatOfImage(FullPath);
                        string format;
                        MemoryStream dataStream;
                        if(formatOfImage.Equals(ImageFormat.Bmp))
                        {
                            dataStream = ImageConvertSpirit.ConvertBmpToPngInMemory(FullPath, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
                            format = "png";
                        }
                        else if(formatOfImage.Equals(ImageFormat.Jpeg))
                        {
                            dataStream = ImageConvertSpirit.ConvertJpegToPngInMemory(FullPath, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
                            format = "png";
                        }
                        else
                        {
                            dataStream = new MemoryStream(File.ReadAllBytes(FullPath));
                            format = ImageConvertSpirit.GetExtension(FullPath);
                        }
                        // The task ends once this call returns; the upload result is reported
                        // through HttpSendComplete and relayed as ShareCompleted.
                        client.PostPictureBinaryAsync(FullPath, description, dataStream, format);
							});
                }
                else if (platform == ThirdpartPlatforms.Twitter)
                {
                    return Task.Run(() =>
                    {
                        client.PostPictrueAsync(FullPath, description);
                    });
                }
                else if (platform == ThirdpartPlatforms.Imgur)
                {
                    return Task.Run(() =>
                    {
                        // Imgur receives JPEG-encoded bytes. A null result, from a missing file or
                        // a failed decode, skips the post silently, so no ShareCompleted is raised
                        // from here.
                        byte[] bytes = GetPictureBinaryBytes(FullPath);
                        if (bytes != null)
                        {
                            client.PostPictrueAsync("", bytes);
                        }
                    });
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike the login methods, a missing client here is not caught and reaches the caller as
        /// an exception.
        /// </summary>
        public async Task<bool> ShareText(string text)
        {
            if (client == null)
            {
                throw new Exception("not init, has no platform");
            }

            return await client.PostTextAsync(text);
        }

        public Task ShareVideo(string FullPath, string title, string description, string category = "")
        {
            if (client == null)
            {
                throw new Exception("not init, has no platform");
            }

            // Facebook and YouTube both upload from the file path. YouTube also passes an empty
            // string in the fourth argument and the category in the fifth; other platforms get a
            // null task.
            if (platform == ThirdpartPlatforms.Facebook)
            {
                return Task.Run(() =>
                {
                    client.PostVideoBinaryAsync(FullPath, title, description);
                });
            }
            else if (platform == ThirdpartPlatforms.YouTube)
            {
                return Task.Run(() =>
                {
                    client.PostVideoBinaryAsync(FullPath, title, description,string.Empty ,category);
                });
            }

            return null;
        }
        
        /// <summary>
        /// A platform outside the four cases leaves the client field as it was, and handlers are
        /// only attached when a client is present.
        /// </summary>
        public void Init(ThirdpartPlatforms platform)
        {
            this.platform = platform;
            switch (platform)
            {
                case ThirdpartPlatforms.YouTube:
                    this.client = new YoutubeClient();
                    break;
                case ThirdpartPlatforms.Facebook:
                    this.client = new FacebookClient();
                    break;
                case ThirdpartPlatforms.Twitter:
                    this.client = new TwitterClient();
                    break;
               case ThirdpartPlatforms.Imgur:
                    this.client = new ImgurClient();
                    break;
            }

            if (client != null)
            {
                client.HttpSendProgress += Client_HttpSendProgress;
                client.HttpSendComplete += Client_HttpSendComplete;
            }
        }

        public void CancelSharePicture()
        {
            if (client == null)
            {
                throw new Exception("not init, has no platform");
            }

            // Cancellation is forwarded to the client, which is expected to end the upload through
            // its own completion event.
            client.CancelPostPicture();
        }

        public void CancelShareVideo()
        {
            if (client == null)
            {
                throw new Exception("not init, has no platform");
            }

            client.CancelPostVideo();
        }

        /// <summary>
        /// Decodes the image at any supported format and re-encodes it as JPEG, returning null when
        /// the file is missing or decoding fails.
        /// </summary>
        private byte[] GetPictureBinaryBytes(string path)
        {
            if (!File.Exists(path))
                return null;

            try
            {
                using (Bitmap bmp = new Bitmap(path))
                {
                    MemoryStream ms = new MemoryStream();
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    var bytes = new Byte[ms.Length];
                    // Save leaves the stream positioned at its end, so it is rewound before the
                    // bytes are read back into an array of exactly ms.Length.
                    ms.Position = 0;
                    ms.Read(bytes, 0, bytes.Length);
                    ms.Close();
                    return bytes;
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetPictureBinaryBytes failed" + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// The null-conditional invoke lets uploads run with no subscribers attached.
        /// </summary>
        private void RaiseProgressChanged(double totalBytes, double transferedBytes, int percentage)
        {
            ShareProgressChanged?.Invoke(this,
                new ShareProgress
                {
                    TotalBytes = totalBytes,
                    TransferedBytes = transferedBytes,
                    Percentage = percentage
                });
        }

        private void RaiseShareCompleted(bool isSuccess, string message)
        {
            ShareCompleted?.Invoke(this,
                new ShareResult
                {
                    IsSuccess = isSuccess,
                    ErrorMessage = message
                });
        }

        /// <summary>
        /// On an Imgur success the message carries OnlyKey instead of the error code, e.g. a key
        /// "abc" with description "ok" gives "abc, ok"; every other case formats the numeric error
        /// code followed by the description.
        /// </summary>
        void Client_HttpSendComplete(object sender, HttpSendResult e)
        {
            if (platform == ThirdpartPlatforms.Imgur && e.status == ResultType.SUCCESS)
            {
                RaiseShareCompleted(e.status == ResultType.SUCCESS, string.Format("{0}, {1}", e.OnlyKey, e.strDescription));
            }
            else
                RaiseShareCompleted(e.status == ResultType.SUCCESS, string.Format("{0}, {1}", e.nErrorCode, e.strDescription));
        }

        /// <summary>
        /// Passes the client's byte counts and percentage through unchanged as a ShareProgress.
        /// </summary>
        void Client_HttpSendProgress(object sender, HttpSendProgressEventArgs e)
        {
            RaiseProgressChanged(e.TotalBytes, e.BytesTransferred, e.ProgressPercentage);
        }
    }
}
