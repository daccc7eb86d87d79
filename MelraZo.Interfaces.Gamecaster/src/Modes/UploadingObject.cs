/*
 * Tracks one upload of a MediaFileInfo through an IShareClient and exposes its progress for
 * binding. StartDownload attaches the progress and completion handlers, publishes a
 * ShareOnSocialEvent and starts a video or picture share chosen by the file's runtime type;
 * progress reports then flow into CurrentProgress, TotalBytes and TransferedBytes. The share ends
 * either in ShareClient_ShareCompleted, which forces progress to 100, releases the client and
 * calls the stored callback, or in StopDownload, which cancels and releases it. Both ends dispose
 * the client and set the field to null.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    using System;
    using Microsoft.Practices.Prism.Mvvm;
    using MelraZo.Common.Events;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Account.Model;
    using MelraZo.Interfaces.Gamecaster.Events;
    using Ixtelin.GameCaster.Common.Models;

    public class UploadingObject : BindableBase
    {
        /// <summary>
        /// Once disposed by completion or StopDownload this is null, which is how StopDownload
        /// tells that the share already ended.
        /// </summary>
        private IShareClient shareClient;

        /// <summary>
        /// Title and category reach only ShareVideo; a picture share receives just this
        /// description.
        /// </summary>
        private string _desc;

        private string _title;

        private string _category;

        /// <summary>
        /// Set by StartDownload and called from ShareClient_ShareCompleted with the result and this
        /// file; when null, completion only updates properties.
        /// </summary>
        private Action<ShareResult, MediaFileInfo> _action;

        public const string PlatformPropertyName = "Platform";
        private SharePlatform _Platform;

        public const string TotalProgressPropertyName = "TotalProgress";
        /// <summary>
        /// Defaults to 100, the value ShareCompleted writes into CurrentProgress, so a bound bar
        /// reads full at completion.
        /// </summary>
        private int _TotalProgress = 100;

        public const string CurrentProgressPropertyName = "CurrentProgress";
        private int _CurrentProgress;

        public const string TotalBytesPropertyName = "TotalBytes";
        private double _TotalBytes;

        public const string TransferedBytesPropertyName = "TransferedBytes";
        private double _TransferedBytes;

        public const string MediaFileInfoPropertyName = "MediaFileInfo";
        private MediaFileInfo _MediaFileInfo;

        /// <summary>
        /// Only stores the arguments: no handlers are attached and nothing is sent until
        /// StartDownload. Platform and MediaFileInfo go through their setters, so PropertyChanged
        /// fires for them here.
        /// </summary>
        public UploadingObject(IShareClient shareClient, MediaFileInfo selectedItem, SharePlatform platform, string desc, string category, string title)
        {
            this.shareClient = shareClient;
            this.MediaFileInfo = selectedItem;
            this.Platform = platform;
            this._desc = desc;
            this._title = title;
            this._category = category;
        }

        private void ShareClient_ShareProgressChanged(object sender, ShareProgress e)
        {
            // A report with Percentage 40 sets CurrentProgress to 40; against the default
            // TotalProgress of 100 a bound bar shows 40 of 100.
            this.CurrentProgress = e.Percentage;
            this.TotalBytes = e.TotalBytes;
            this.TransferedBytes = e.TransferedBytes;
        }

        private void ShareClient_ShareCompleted(object sender, ShareResult e)
        {
            // Set explicitly so the bar reads full whatever value the last progress report
            // carried.
            CurrentProgress = 100;

            (sender as IShareClient).ShareProgressChanged -= ShareClient_ShareProgressChanged;
            (sender as IShareClient).ShareCompleted -= ShareClient_ShareCompleted;

            (sender as IShareClient).Dispose();
            // Nulling marks the share as finished, so a later StopDownload returns at once.
            this.shareClient = null;

            // Runs after cleanup, so a callback that calls StopDownload finds shareClient null and
            // nothing happens.
            if (_action != null)
            {
                _action(e, this.MediaFileInfo);
            }
        }

        public SharePlatform Platform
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
                this.OnPropertyChanged(PlatformPropertyName);
            }
        }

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
                this.OnPropertyChanged(TotalProgressPropertyName);
            }
        }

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
                this.OnPropertyChanged(CurrentProgressPropertyName);
            }
        }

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
                this.OnPropertyChanged(TotalBytesPropertyName);
            }
        }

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
                this.OnPropertyChanged(TransferedBytesPropertyName);
            }
        }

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
                this.OnPropertyChanged(MediaFileInfoPropertyName);
            }
        }

        /// <summary>
        /// Wires the client's events, publishes a ShareOnSocialEvent, then starts the upload; the
        /// publish happens before the share begins, whatever its outcome.
        /// </summary>
        public void StartDownload(Action<ShareResult, MediaFileInfo> callback)
        {
            _action = callback;

            // Removing a handler that is not attached is a no-op, and removing first keeps a
            // repeated call from attaching each handler twice and doubling every progress update
            // and callback.
            this.shareClient.ShareProgressChanged -= this.ShareClient_ShareProgressChanged;
            this.shareClient.ShareCompleted -= this.ShareClient_ShareCompleted;

            this.shareClient.ShareProgressChanged += this.ShareClient_ShareProgressChanged;
            this.shareClient.ShareCompleted += this.ShareClient_ShareCompleted;

            // Only VideoFileInfo instances take the video path; any other MediaFileInfo, including
            // a plain base instance, is shared as a picture.
            if (this.MediaFileInfo is VideoFileInfo)
            {
                var videoItem = this.MediaFileInfo as VideoFileInfo;

                // If GetEvent yields null, the ?. skips publishing but the upload below still
                // starts.
                EventService.GetEvent<ShareOnSocialEvent>()?.Publish(new ShareOnSocialOperationInfo()
                {
                    IsVideo = true,
                    GameName = videoItem.GameName,
                    Platform = _Platform.ToString()
                });

                // Argument order is path, title, description, category, unlike the picture call
                // which takes only path and description.
                this.shareClient.ShareVideo(this.MediaFileInfo.FullPath, _title, _desc, _category);
            }
            else
            {
                EventService.GetEvent<ShareOnSocialEvent>()?.Publish(new ShareOnSocialOperationInfo()
                {
                    IsVideo = false,
                    GameName = this.MediaFileInfo.GameName,
                    Platform = _Platform.ToString()
                });

                this.shareClient.SharePicture(this.MediaFileInfo.FullPath, _desc);
            }
        }

        /// <summary>
        /// Cancels an upload still in progress and releases the client; after completion or an
        /// earlier stop shareClient is null and the method does nothing. This method itself does
        /// not call the completion callback.
        /// </summary>
        public void StopDownload()
        {
            if (this.shareClient == null)
            {
                return;
            }

            // Uses the same runtime type test as StartDownload, so the cancel call matches the
            // kind of share that was started.
            if (this.MediaFileInfo is VideoFileInfo)
            {
                this.shareClient.CancelShareVideo();
            }
            else
            {
                this.shareClient.CancelSharePicture();
            }

            this.shareClient.ShareProgressChanged -= this.ShareClient_ShareProgressChanged;
            this.shareClient.ShareCompleted -= this.ShareClient_ShareCompleted;

            this.shareClient.Dispose();
            this.shareClient = null;
        }
    }
}
