/*
 * Holds the UI state of one encoder: the underlying Encoder, its description, two status flags and
 * download progress. Each property is backed by a private field and a public name constant, and
 * each setter ignores a value equal to the current one and otherwise stores it and raises
 * PropertyChanged through BindableBase with that constant. Nothing in the class ties the flags or
 * progress values to each other, so the code that sets them keeps them consistent.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    using Microsoft.Practices.Prism.Mvvm;
    using Ixtelin.GameCaster.Common.Capture;

    /// <summary>Encoder types in UI</summary>
    public class EncoderObject : BindableBase
    {
        /// <summary>Core Encoder include name and component id</summary>
        public const string EncoderPropertyName = "Encoder";
        /// <summary>
        /// Written only inside the Encoder setter, so every change goes through the notification
        /// path.
        /// </summary>
        private Encoder _Encoder;

        /// <summary>Encoder Description shows in UI</summary>
        public const string DescPropertyName = "Desc";
        private string _Desc;

        /// <summary>Encoder need pro level if true</summary>
        public const string NeedProPropertyName = "NeedPro";
        private bool _NeedPro;

        /// <summary>Show if this encoder is ready if true</summary>
        public const string IsReadyPropertyName = "IsReady";
        private bool _IsReady;

        /// <summary>Show if this encoder is downloading if true</summary>
        public const string IsDownloadingPropertyName = "IsDownloading";
        private bool _IsDownloading;

        /// <summary>Download progress</summary>
        public const string TotalProgressPropertyName = "TotalProgress";
        /// <summary>
        /// Starts at 100 so CurrentProgress reads against it as a share; e.g. CurrentProgress 25
        /// with this default shows 25 of 100.
        /// </summary>
        private int _TotalProgress = 100;

        /// <summary>Download progress</summary>
        public const string CurrentProgressPropertyName = "CurrentProgress";
        private int _CurrentProgress;

        /// <summary>Core Encoder include name and component id</summary>
        public Encoder Encoder
        {
            get
            {
                return _Encoder;
            }
            set
            {
                // Equal values return early, so reassigning the same Encoder raises no
                // PropertyChanged and bound views do not refresh.
                if (_Encoder == value)
                {
                    return;
                }

                _Encoder = value;
                // The constant must match the property name exactly, because bindings match change
                // notifications by that string.
                this.OnPropertyChanged(EncoderPropertyName);
            }
        }

        /// <summary>Encoder Description shows in UI</summary>
        public string Desc
        {
            get
            {
                return _Desc;
            }
            set
            {
                // String == compares by value, so assigning an equal but distinct string instance
                // raises no notification.
                if (_Desc == value)
                {
                    return;
                }

                _Desc = value;
                this.OnPropertyChanged(DescPropertyName);
            }
        }

        /// <summary>Encoder need pro level if true</summary>
        public bool NeedPro
        {
            get
            {
                return _NeedPro;
            }
            set
            {
                if (_NeedPro == value)
                {
                    return;
                }

                _NeedPro = value;
                this.OnPropertyChanged(NeedProPropertyName);
            }
        }

        /// <summary>Show if this encoder is ready if true</summary>
        public bool IsReady
        {
            get
            {
                return _IsReady;
            }
            set
            {
                if (_IsReady == value)
                {
                    return;
                }

                _IsReady = value;
                this.OnPropertyChanged(IsReadyPropertyName);
            }
        }

        /// <summary>Show if this encoder is downloading if true</summary>
        public bool IsDownloading
        {
            get
            {
                return _IsDownloading;
            }
            set
            {
                // IsDownloading and IsReady are independent; setting one never changes the other,
                // so nothing here clears IsDownloading when IsReady turns true.
                if (_IsDownloading == value)
                {
                    return;
                }

                _IsDownloading = value;
                this.OnPropertyChanged(IsDownloadingPropertyName);
            }
        }

        /// <summary>
        /// Defaults to 100 and is not clamped; any value assigned is stored and announced as given.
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
                this.OnPropertyChanged(TotalProgressPropertyName);
            }
        }

        /// <summary>
        /// Starts at 0 and, like TotalProgress, is stored without range checks, so a value above
        /// TotalProgress is kept unchanged.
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
                this.OnPropertyChanged(CurrentProgressPropertyName);
            }
        }
    }
}
