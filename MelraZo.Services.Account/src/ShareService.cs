/*
 * Shares a picture or video file to YouTube, Facebook or Twitter through a ShareClient bound to
 * the account service. ShareMedia dispatches on the platform. Each platform method creates and
 * initializes a client, makes sure the user is logged in and shows a publish dialog. If the user
 * confirms, it shows an uploading dialog backed by an UploadingObject. UploadingObject drives the
 * transfer itself: StartDownload hooks the client's progress and completion events and starts the
 * upload, progress is mirrored into bindable properties, and completion or StopDownload unhooks
 * and disposes the client. The caller's result callback is raised from the client's ShareCompleted
 * event.
 */
using System;
using System.Threading.Tasks;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Gamecaster.Modes;
using System.ComponentModel.Composition;
using Ixtelin.Toolkit.Language;
using MelraZo.Toolkit;
using MelraZo.Toolkit.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Common.Events;

namespace MelraZo.Services.Account
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IShareService))]
    public class ShareService : IShareService
    {
        /// <summary>
        /// Account service handed to every ShareClient created here; MEF supplies it through the
        /// importing constructor.
        /// </summary>
        private IThirdpartAccountService _service;

        [ImportingConstructor]
        public ShareService(IThirdpartAccountService service)
        {
            _service = service;
        }

        /// <summary>
        /// Only MediaFileInfo instances are shared, including the VideoFileInfo that ShareVideo
        /// passes. Any other object, or a platform without a case, invokes the callback with false
        /// and returns null instead of a task.
        /// </summary>
        public Task ShareMedia(object mediaInfo, ThirdpartPlatforms platform, Action<bool> ShareResultCallback)
        {
            if (mediaInfo is MediaFileInfo)
            {
                switch (platform)
                {
                    case ThirdpartPlatforms.YouTube:
                        return ShareYoutube(mediaInfo as MediaFileInfo, ShareResultCallback);
                    case ThirdpartPlatforms.Facebook:
                        return ShareFacebook(mediaInfo as MediaFileInfo, ShareResultCallback);
                    case ThirdpartPlatforms.Twitter:
                        return ShareTwitter(mediaInfo as MediaFileInfo, ShareResultCallback);
                    default:
                        ShareResultCallback?.Invoke(false);
                        break;
                }
            }
            else
            {
                ShareResultCallback?.Invoke(false);
            }
            // Reached only on the paths that reported false; the three platform branches return
            // their own tasks.
            return null;
        }

        public Task SharePicture(string path, ThirdpartPlatforms platform, Action<bool> ShareResultCallback)
        {
            // Only FullPath is filled in. GameName and the other fields keep their defaults and
            // flow on to the ShareOnSocialEvent published in StartDownload.
            MediaFileInfo mediaInfo = new MediaFileInfo();
            mediaInfo.FullPath = path;
            return ShareMedia(mediaInfo, platform, ShareResultCallback);
        }

        public Task ShareVideo(string path, ThirdpartPlatforms platform, Action<bool> ShareResultCallback)
        {
            // The VideoFileInfo type is what later makes UploadingObject call ShareVideo and
            // CancelShareVideo instead of the picture calls.
            VideoFileInfo mediaInfo = new VideoFileInfo();
            mediaInfo.FullPath = path;
            return ShareMedia(mediaInfo, platform, ShareResultCallback);
        }

        /// <summary>
        /// Subscribes the result callback, ensures login, collects title, description and category
        /// through the YouTube dialog, then shows the uploading dialog. If the user is not logged
        /// in and Login also fails, the method returns without showing any dialog.
        /// </summary>
        private async Task ShareYoutube(MediaFileInfo media, Action<bool> ShareResultCallback)
        {
            ShareClient client = new ShareClient(_service);
            client.Init(ThirdpartPlatforms.YouTube);
            // The caller's callback is attached before any dialog opens, so it fires whenever this
            // client reports completion, including completions driven later by UploadingObject.
            client.ShareCompleted += (o, s) => {
                if (s.IsSuccess)
                {
                    LogService.Info("Share media to youtube success.");
                }
                else
                {
                    LogService.Warn($"Share media to youtube failed: path={media.FullPath}, msg={s.ErrorMessage}");
                }
                ShareResultCallback?.Invoke(s.IsSuccess);
            };

            UploadToYoutubeNotification notification = new UploadToYoutubeNotification();
            notification.ShareClient = client;

            var result = await notification.ShareClient.IsLogin();

            if (!result)
            {
                result = await notification.ShareClient.Login();
                if (!result)
                {
                    return;
                }
            }
            // The as-cast leaves SelectedMedia null when a plain MediaFileInfo from SharePicture
            // is passed in.
            notification.SelectedMedia = media as VideoFileInfo;
            notification.Title = $"{LanguageService.GetText("Community_SharePublishTo")} {LanguageService.GetText("Community_ShareYouTube")}";
            var n = await DialogService.Show<UploadToYoutubeNotification>(typeof(UploadToYoutubeView), System.Windows.WindowStartupLocation.CenterOwner, notification);

            // IsOk is read from the notification the dialog returns; the uploading dialog is built
            // only when it is true.
            if (n.IsOk)
            {
                UploadingNotification n1 = new UploadingNotification();
                // YouTube is the only platform that passes a category and title along with the
                // description. In StartDownload these feed ShareVideo.
                n1.UploadingObject = new UploadingObject(n.ShareClient, media, ThirdpartPlatforms.YouTube, notification.ResultDesc, notification.ResultCategory, notification.ResultTitlte);

                n1.Title = LanguageService.GetText("Upload");
                await DialogService.Show<UploadingNotification>(typeof(UploadingView), System.Windows.WindowStartupLocation.CenterOwner, n1);
            }
        }

        private async Task ShareFacebook(MediaFileInfo media, Action<bool> ShareResultCallback)
        {
            ShareClient client = new ShareClient(_service);
            client.Init(ThirdpartPlatforms.Facebook);
            client.ShareCompleted += (o, s) => {
                if (s.IsSuccess)
                {
                    LogService.Info("Share media to facebook success.");
                }
                else
                {
                    LogService.Warn($"Share media to facebook failed: path={media.FullPath}, msg={s.ErrorMessage}");
                }
                ShareResultCallback?.Invoke(s.IsSuccess);
            };

            UploadToFacebookNotification notification = new UploadToFacebookNotification();
            notification.ShareClient = client;

            var result = await notification.ShareClient.IsLogin();

            if (!result)
            {
                result = await notification.ShareClient.Login();
                if (!result)
                {
                    return;
                }
            }
            // Facebook accepts any MediaFileInfo, so pictures reach the dialog unchanged.
            notification.SelectedMedia = media;
            notification.Title = $"{LanguageService.GetText("Community_SharePublishTo")} {LanguageService.GetText("Community_ShareFacebook").ToUpper()}";
            var n = await DialogService.Show<UploadToFacebookNotification>(typeof(UploadToFacebookView), System.Windows.WindowStartupLocation.CenterOwner, notification);
            if (n.IsOk)
            {
                UploadingNotification n1 = new UploadingNotification();
                // Category and title are null here, so only the description reaches the upload
                // call.
                n1.UploadingObject = new UploadingObject(n.ShareClient, media, ThirdpartPlatforms.Facebook, notification.ResultDesc, null, null);

                n1.Title = LanguageService.GetText("Upload");
                await DialogService.Show<UploadingNotification>(typeof(UploadingView), System.Windows.WindowStartupLocation.CenterOwner, n1);
            }
        }

        private async Task ShareTwitter(MediaFileInfo media, Action<bool> ShareResultCallback)
        {
            ShareClient client = new ShareClient(_service);
            client.Init(ThirdpartPlatforms.Twitter);
            client.ShareCompleted += (o, s) => {
                if (s.IsSuccess)
                {
                    LogService.Info("Share media to twitter success.");
                }
                else
                {
                    LogService.Warn($"Share media to twitter failed: path={media.FullPath}, msg={s.ErrorMessage}");
                }
                ShareResultCallback?.Invoke(s.IsSuccess);
            };

            UploadToTwitterNotification notification = new UploadToTwitterNotification();
            notification.ShareClient = client;

            var result = await notification.ShareClient.IsLogin();

            if (!result)
            {
                result = await notification.ShareClient.Login();
                if (!result)
                {
                    return;
                }
            }
            // As with Facebook, any MediaFileInfo is accepted here, pictures included.
            notification.SelectedMedia = media;
            notification.Title = $"{LanguageService.GetText("Community_SharePublishTo")} {LanguageService.GetText("Community_ShareTwitter").ToUpper()}";
            var n = await DialogService.Show<UploadToTwitterNotification>(typeof(UploadToTwitterView), System.Windows.WindowStartupLocation.CenterOwner, notification);
            if (n.IsOk)
            {
                UploadingNotification n1 = new UploadingNotification();
                // As with Facebook, only the description is carried through to the upload.
                n1.UploadingObject = new UploadingObject(n.ShareClient, media, ThirdpartPlatforms.Twitter, notification.ResultDesc, null, null);

                n1.Title = LanguageService.GetText("Upload");
                await DialogService.Show<UploadingNotification>(typeof(UploadingView), System.Windows.WindowStartupLocation.CenterOwner, n1);
            }
        }
    }

    /// <summary>
    /// Payload for the uploading dialog. Content and Title satisfy INotification, and
    /// UploadingObject carries the share state the view binds to.
    /// </summary>
    internal class UploadingNotification : INotification
    {
        public UploadingObject UploadingObject { get; set; }

        public object Content { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Bindable upload state shown by the uploading dialog. It owns the share client it is given:
    /// after completion or StopDownload the client is unhooked, disposed and the field set to null.
    /// A finished or stopped instance therefore has no client left to start another upload.
    /// </summary>
    public class UploadingObject : BindableBase
    {
        private IShareClient shareClient;
        private string _desc;
        private string _title;
        private string _category;

        /// <summary>
        /// Set by StartDownload and invoked from the completion handler with the share result and
        /// the media.
        /// </summary>
        private Action<ShareResult, MediaFileInfo> _action;
        public UploadingObject(IShareClient shareClient, MediaFileInfo selectedItem, ThirdpartPlatforms platform, string desc, string category, string title)
        {
            this.shareClient = shareClient;
            MediaFileInfo = selectedItem;
            this.Platform = platform;
            _desc = desc;
            _title = title;
            _category = category;
        }
        #region Platform
        /// <summary>
        /// Platform
        /// </summary>
        public const string PlatformPropertyName = "Platform";

        private ThirdpartPlatforms _Platform = default(ThirdpartPlatforms);

        /// <summary>
        /// Gets and sets the Platform property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ThirdpartPlatforms Platform
        {
            get
            {
                return _Platform;
            }

            set
            {
                if (_Platform == value)
                {
                    return;
                }

                _Platform = value;

                OnPropertyChanged(PlatformPropertyName);
            }
        }
        #endregion

        #region TotalProgress
        /// <summary>
        /// TotalProgress
        /// </summary>
        public const string TotalProgressPropertyName = "TotalProgress";

        /// <summary>
        /// Defaults to 100, the same scale as the percentage written into CurrentProgress.
        /// </summary>
        private int _TotalProgress = 100;

        /// <summary>
        /// Gets and sets the TotalProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int TotalProgress
        {
            get
            {
                return _TotalProgress;
            }

            set
            {
                if (_TotalProgress == value)
                {
                    return;
                }

                _TotalProgress = value;

                OnPropertyChanged(TotalProgressPropertyName);
            }
        }
        #endregion

        #region CurrentProgress
        /// <summary>
        /// CurrentProgress
        /// </summary>
        public const string CurrentProgressPropertyName = "CurrentProgress";

        /// <summary>
        /// Set from ShareProgress.Percentage during the upload and forced to 100 on completion.
        /// </summary>
        private int _CurrentProgress = default(int);

        /// <summary>
        /// Gets and sets the CurrentProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                return _CurrentProgress;
            }

            set
            {
                if (_CurrentProgress == value)
                {
                    return;
                }

                _CurrentProgress = value;

                OnPropertyChanged(CurrentProgressPropertyName);
            }
        }
        #endregion

        #region TotalBytes
        /// <summary>
        /// TotalBytes
        /// </summary>
        public const string TotalBytesPropertyName = "TotalBytes";

        /// <summary>
        /// Filled from progress reports; it stays 0 until the first report arrives.
        /// </summary>
        private double _TotalBytes = default(double);

        /// <summary>
        /// Gets and sets the TotalBytes property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public double TotalBytes
        {
            get
            {
                return _TotalBytes;
            }

            set
            {
                if (_TotalBytes == value)
                {
                    return;
                }

                _TotalBytes = value;

                OnPropertyChanged(TotalBytesPropertyName);
            }
        }
        #endregion

        #region TransferedBytes
        /// <summary>
        /// TransferedBytes
        /// </summary>
        public const string TransferedBytesPropertyName = "TransferedBytes";

        private double _TransferedBytes = default(double);

        /// <summary>
        /// Gets and sets the TransferedBytes property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public double TransferedBytes
        {
            get
            {
                return _TransferedBytes;
            }

            set
            {
                if (_TransferedBytes == value)
                {
                    return;
                }

                _TransferedBytes = value;

                OnPropertyChanged(TransferedBytesPropertyName);
            }
        }
        #endregion

        #region MediaFileInfo
        /// <summary>
        /// MediaFileInfo
        /// </summary>
        public const string MediaFileInfoPropertyName = "MediaFileInfo";

        private MediaFileInfo _MediaFileInfo = default(MediaFileInfo);

        /// <summary>
        /// Gets and sets the MediaFileInfo property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public MediaFileInfo MediaFileInfo
        {
            get
            {
                return _MediaFileInfo;
            }

            set
            {
                if (_MediaFileInfo == value)
                {
                    return;
                }

                _MediaFileInfo = value;

                OnPropertyChanged(MediaFileInfoPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// Removing both handlers before adding them keeps repeated calls from subscribing twice,
        /// so each event updates the state once. Videos go through ShareVideo with title,
        /// description and category; anything else goes through SharePicture with only the
        /// description. A ShareOnSocialEvent is published before either upload starts.
        /// </summary>
        public void StartDownload(Action<ShareResult, MediaFileInfo> callback)
        {
            _action = callback;
            shareClient.ShareProgressChanged -= ShareClient_ShareProgressChanged;
            shareClient.ShareCompleted -= ShareClient_ShareCompleted;
            shareClient.ShareProgressChanged += ShareClient_ShareProgressChanged;
            shareClient.ShareCompleted += ShareClient_ShareCompleted;

            if (MediaFileInfo is VideoFileInfo)
            {
                VideoFileInfo video = MediaFileInfo as VideoFileInfo;
                EventService.GetEvent<ShareOnSocialEvent>()?.Publish(new ShareOnSocialOperationInfo()
                {
                    IsVideo = true,
                    GameName = video.GameName,
                    Platform = _Platform.ToString()
                });
                // shareClient is null after completion or StopDownload, so this method has to run
                // before either of them.
                shareClient.ShareVideo(MediaFileInfo.FullPath, _title, _desc, _category);
            }
            else
            {
                EventService.GetEvent<ShareOnSocialEvent>()?.Publish(new ShareOnSocialOperationInfo()
                {
                    IsVideo = false,
                    GameName =MediaFileInfo.GameName,
                    Platform = _Platform.ToString()
                });
                shareClient.SharePicture(MediaFileInfo.FullPath, _desc);
            }
        }

        /// <summary>
        /// Cancels the transfer that matches the media type, then unhooks, disposes and clears the
        /// client. After a completion the field is already null, so the null checks make this call
        /// do nothing.
        /// </summary>
        public void StopDownload()
        {
            if (MediaFileInfo is VideoFileInfo)
            {
                shareClient?.CancelShareVideo();
            }
            else
            {
                shareClient?.CancelSharePicture();
            }

            if (shareClient != null)
            {
                shareClient.ShareProgressChanged -= ShareClient_ShareProgressChanged;
                shareClient.ShareCompleted -= ShareClient_ShareCompleted;
                shareClient.Dispose();
                shareClient = null;
            }
        }

        private void ShareClient_ShareProgressChanged(object sender, ShareProgress e)
        {
            // Copies each progress report into the bindable properties; each setter raises
            // PropertyChanged only when the value actually changes.
            CurrentProgress = e.Percentage;
            TotalBytes = e.TotalBytes;
            TransferedBytes = e.TransferedBytes;
        }

        /// <summary>
        /// Works on the sender rather than the field, then clears the field so a later StopDownload
        /// does not cancel or dispose a finished client. The stored callback runs last, after
        /// disposal.
        /// </summary>
        private void ShareClient_ShareCompleted(object sender, ShareResult e)
        {
            // Jumps to 100 regardless of the last reported percentage or whether the share
            // succeeded.
            CurrentProgress = 100;
            (sender as IShareClient).ShareProgressChanged -= ShareClient_ShareProgressChanged;
            (sender as IShareClient).ShareCompleted -= ShareClient_ShareCompleted;
            (sender as IShareClient).Dispose();
            shareClient = null;
            if (_action != null)
                _action.Invoke(e, MediaFileInfo);
        }
    }

    /// <summary>
    /// Adds nothing to the YouTube notification; the separate type gives DialogService.Show a
    /// distinct generic argument for this platform.
    /// </summary>
    internal class UploadToFacebookNotification : UploadToYoutubeNotification
    {
    }

    /// <summary>
    /// Likewise an empty subtype, used as the dialog type for Twitter.
    /// </summary>
    internal class UploadToTwitterNotification : UploadToYoutubeNotification
    {
    }

    /// <summary>
    /// Two-way payload for the publish dialogs. ShareService fills ShareClient, SelectedMedia and
    /// Title before showing the dialog. Afterwards it reads IsOk from the returned notification and
    /// the Result properties from the one it passed in.
    /// </summary>
    internal class UploadToYoutubeNotification : INotification
    {
        public object Content { get; set; }
        public MediaFileInfo SelectedMedia { get; set; }
        public string Title { get; set; }
        public bool IsOk { get; set; }
        /// <summary>
        /// Login state is checked through this client before the dialog opens, and the same client
        /// is handed on to UploadingObject.
        /// </summary>
        public IShareClient ShareClient { get; set; }
        public string ResultDesc { get; set; }
        public string ResultTitlte { get; set; }
        public string ResultCategory { get; set; }
    }
}
