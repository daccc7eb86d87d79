/*
 * Holds the live-streaming settings. Most values are plain properties that notify only on change;
 * a few have guards in their accessors. FirstTimeStream reports true to a single read after being
 * set true. Delay is clamped to 0–999 on both read and write. TimeoutMilliSeconds falls back to
 * 60000 when read at 30 or below. The obsolete EncoderName is kept in step from Encoder. Equality
 * is delegated to JsonHelper.PublicInstancePropertiesEqual.
 */
using System;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Stream;
using System.Runtime.CompilerServices;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class StreamingConfig : ObservableObjectBase
    {
        /// <summary>
        /// Records whether the current true value of _firstTimeStream has already been handed out
        /// once. Together the two fields make the flag read as true a single time.
        /// </summary>
        private bool hasReadfirstTimeStream;
        private bool _firstTimeStream;

        public bool FirstTimeStream
        {
            get
            {
                // Trace: after FirstTimeStream = true, the first get sets the read marker and
                // returns true. The second get finds both fields true, clears _firstTimeStream,
                // and returns false.
                if (!hasReadfirstTimeStream)
                {
                    hasReadfirstTimeStream = true;
                }
                else
                {
                    if (_firstTimeStream && hasReadfirstTimeStream)
                    {
                        _firstTimeStream = false;
                    }
                }

                return _firstTimeStream;
            }
            set
            {
                _firstTimeStream = value;

                // Only a true assignment re-arms the one-shot read. Assigning false leaves the
                // marker as is, and reads return false either way. This property raises no change
                // notification.
                if (value)
                    hasReadfirstTimeStream = false;
            }
        }
        
        public const string SaveCopyToLocalPropertyName = "SaveCopyToLocal";

        private bool _SaveCopyToLocal = false;

        public bool SaveCopyToLocal
        {
            get { return _SaveCopyToLocal; }
            set
            {
                if (_SaveCopyToLocal == value) return;
                _SaveCopyToLocal = value;
                RaisePropertyChanged(SaveCopyToLocalPropertyName);
            }
        }

        public const string CurrentStreamingAccountPropertyName = "CurrentStreamingAccount";

        private StreamingAccount currentStreamingAccount;

        public StreamingAccount CurrentStreamingAccount
        {
            get { return currentStreamingAccount; }
            set
            {
                if (currentStreamingAccount == value) return;
                currentStreamingAccount = value;
                RaisePropertyChanged(CurrentStreamingAccountPropertyName);
            }
        }

        public const string VideoResolutionPropertyName = "VideoResolution";

        private Resolution _VideoResolution;

        public Resolution VideoResolution
        {
            get { return _VideoResolution; }
            set
            {
                if (_VideoResolution == value) return;
                _VideoResolution = value;
                RaisePropertyChanged(VideoResolutionPropertyName);
            }
        }

        public const string StreamingQualityPropertyName = "StreamingQuality";

        private Quality _StreamingQuality;

        public Quality StreamingQuality
        {
            get { return _StreamingQuality; }
            set
            {
                if (_StreamingQuality == value) return;
                _StreamingQuality = value;
                RaisePropertyChanged(StreamingQualityPropertyName);
            }
        }

        public const string FPSPropertyName = "FPS";

        private int _FPS = 30;

        public int FPS
        {
            get { return _FPS; }
            set
            {
                if (_FPS == value) return;
                _FPS = value;
                RaisePropertyChanged(FPSPropertyName);
            }
        }

        public const string DelayPropertyName = "Delay";

        private int delay = 0;

        public int Delay
        {
            get
            {
                // The getter clamps as well as the setter, so the value read always lies within 0
                // to 999.
                if (delay < 0) delay = 0;
                if (delay > 999) delay = 999;
                return delay;
            }
            set
            {
                // Clamping happens before the change test. For example, setting 1500 while delay
                // is already 999 becomes 999, returns early, and raises nothing.
                if (value < 0) value = 0;
                if (value > 999) value = 999;

                if (delay == value) return;
                delay = value;
                RaisePropertyChanged(DelayPropertyName);
            }
        }

        public const string IsDelayPropertyName = "IsDelay";

        private bool _IsDelay = false;

        public bool IsDelay
        {
            get { return _IsDelay; }
            set
            {
                if (_IsDelay == value) return;
                _IsDelay = value;
                RaisePropertyChanged(IsDelayPropertyName);
            }
        }

        public const string EncoderNamePropertyName = "EncoderName";

        private string _EncoderName;
        [Obsolete]
        public string EncoderName
        {
            get
            {
                // When no name is stored, the getter fills it from the current Encoder, so it
                // reads as the encoder's text without a setter call.
                if (string.IsNullOrEmpty(_EncoderName))
                {
                    _EncoderName = Encoder.ToString();
                }
                return _EncoderName;
            }
            set
            {
                if (_EncoderName == value) return;

                _EncoderName = value;
                RaisePropertyChanged(EncoderNamePropertyName);
            }
        }

        public const string EncoderPropertyName = "Encoder";

        private Encoder _Encoder;

        public Encoder Encoder
        {
            get { return _Encoder; }
            set
            {
                if (_Encoder == value) return;

                _Encoder = value;
                // Writing the name through its property raises EncoderName's notification before
                // Encoder's. Setting EncoderName directly does not change Encoder.
                EncoderName = value.ToString();

                RaisePropertyChanged(EncoderPropertyName);
            }
        }

        public const string TimeoutMilliSecondsPropertyName = "TimeoutMilliSeconds";

        private int timeoutMilliSeconds = 60000;

        public int TimeoutMilliSeconds
        {
            get
            {
                // Any stored value of 30 or less is replaced on read by 60000 and written back,
                // without a notification.
                if (timeoutMilliSeconds <= 30)
                {
                    timeoutMilliSeconds = 60000;
                }
                return timeoutMilliSeconds;
            }
            set
            {
                // The setter stores the value as given. For example, setting 20 stores 20 and
                // notifies, but the next read returns 60000.
                if (timeoutMilliSeconds == value) return;

                timeoutMilliSeconds = value;
                RaisePropertyChanged(TimeoutMilliSecondsPropertyName);
            }
        }

        public const string ChatColorPropertyName = "ChatColor";

        /// <summary>
        /// Starts as a new instance, so ChatColor is not null unless a caller assigns null.
        /// </summary>
        private ChatColor _ChatColor = new ChatColor();

        public ChatColor ChatColor
        {
            get { return _ChatColor; }
            set
            {
                if (_ChatColor == value)
                {
                    return;
                }

                _ChatColor = value;
                RaisePropertyChanged(ChatColorPropertyName);
            }
        }
        
        public const string UseAutomaticSettingPropertyName = "UseAutomaticSetting";

        private bool _UseAutomaticSetting;

        public bool UseAutomaticSetting
        {
            get { return _UseAutomaticSetting; }
            set
            {
                if (_UseAutomaticSetting == value) return;
                _UseAutomaticSetting = value;
                RaisePropertyChanged(UseAutomaticSettingPropertyName);
            }
        }


        public static bool operator ==(StreamingConfig m1, StreamingConfig m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            if (((object)m1 == null) || ((object)m2 == null))
            {
                // One null and one non-null config are unequal; two nulls were already treated as
                // equal above.
                return false;
            }

            return m1.Equals(m2);
        }

        public static bool operator !=(StreamingConfig m1, StreamingConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is StreamingConfig))
            {
                return false;
            }
            return JsonHelper.PublicInstancePropertiesEqual(this, (StreamingConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
