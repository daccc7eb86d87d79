/*
 * Adds a thumbnail string and a numeric duration to MediaFileInfo with the same change-notifying
 * setter pattern; being this type is what makes UploadingObject share and cancel a file as video.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    using Microsoft.Practices.Prism.Mvvm;

    public class VideoFileInfo : MediaFileInfo
    {
        public const string ThumbnailPropertyName = "Thumbnail";
        private string _Thumbnail;

        public const string DurationPropertyName = "Duration";
        private double _Duration;

        public string Thumbnail
        {
            get
            {
                return _Thumbnail;
            }
            set
            {
                if (_Thumbnail == value)
                {
                    return;
                }

                _Thumbnail = value;
                this.OnPropertyChanged(ThumbnailPropertyName);
            }
        }

        public double Duration
        {
            get
            {
                return _Duration;
            }
            set
            {
                // Duration is a double compared with ==, so only an exactly equal value suppresses
                // the notification.
                if (_Duration == value)
                {
                    return;
                }

                _Duration = value;
                this.OnPropertyChanged(DurationPropertyName);
            }
        }
    }
}
