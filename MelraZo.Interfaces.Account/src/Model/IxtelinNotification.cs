/*
 * Mutable notification model made of an ID, preview text, a preview background given both as a
 * Bitmap and as a URL, and a status. Nothing here keeps the Bitmap and its URL in step, so whoever
 * fills the object decides which one is loaded and shown. An instance is published as the payload
 * of the notification added, removed and updated events.
 */
using System;
using System.Drawing;

namespace MelraZo.Interfaces.Account.Model
{
    public class IxtelinNotification
    {
        /// <summary>
        /// ID
        /// </summary>
        private Guid _id;

        /// <summary>
        /// 预览文本
        /// </summary>
        private String _previewText;

        /// <summary>
        /// 预览背景大图
        /// </summary>
        private Bitmap _previewBackground;

        /// <summary>
        /// 预览背景url
        /// </summary>
        private String _previewBackgroundUrl;

        /// <summary>
        /// 状态
        /// </summary>
        private IxtelinNotificationStatuses _status;

        public Guid ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public String PreviewText
        {
            get
            {
                return _previewText;
            }
            set
            {
                _previewText = value;
            }
        }
        /// <summary>
        /// Stores the caller's Bitmap reference as given; this class has no Dispose and never
        /// releases the image, so its owner must.
        /// </summary>
        public Bitmap PreviewBackground
        {
            get
            {
                return _previewBackground;
            }
            set
            {
                _previewBackground = value;
            }
        }
        public String PreviewBackgroundUrl
        {
            get
            {
                return _previewBackgroundUrl;
            }
            set
            {
                _previewBackgroundUrl = value;
            }
        }
        /// <summary>
        /// Until set, the status reads as Unknown, the enum's zero value.
        /// </summary>
        public IxtelinNotificationStatuses Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
    }
}
