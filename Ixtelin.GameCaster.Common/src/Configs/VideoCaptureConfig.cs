/*
 * Holds the local video-recording settings: quality, resolution, frame rate, encoder and an
 * automatic-setting switch. Each setter notifies only when the value changes. The obsolete
 * EncoderName string is kept in step from Encoder, and equality is delegated to
 * JsonHelper.PublicInstancePropertiesEqual.
 */
using System;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class VideoCaptureConfig : ObservableObjectBase
    {
        public const string QualityPropertyName = "Quality";

        private Quality _Quality;

        public Quality Quality
        {
            get { return _Quality; }
            set
            {
                if (_Quality == value) return;
                _Quality = value;
                RaisePropertyChanged(QualityPropertyName);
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

        public const string FPSPropertyName = "FPS";

        /// <summary>
        /// Starts at 30 and, unlike StreamingConfig.Delay, has no range check, so any int,
        /// including zero or a negative, is stored as given.
        /// </summary>
        private int _fps = 30;

        public int FPS
        {
            get { return _fps; }
            set
            {
                if (_fps == value) return;
                _fps = value;
                RaisePropertyChanged(FPSPropertyName);
            }
        }

        public const string EncoderNamePropertyName = "EncoderName";

        private string _EncoderName;
        [Obsolete]
        public string EncoderName
        {
            get
            {
                // An empty or null stored name is replaced on read by the current Encoder's text,
                // so the name also reflects an Encoder that was never explicitly set.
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
                // The encoder's text is pushed into EncoderName first, so EncoderName's
                // notification fires before Encoder's. The reverse direction is not synced.
                EncoderName = value.ToString();

                RaisePropertyChanged(EncoderPropertyName);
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


        public static bool operator ==(VideoCaptureConfig m1, VideoCaptureConfig m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            // The casts make these reference tests rather than calls back into this operator; a
            // single null side means unequal.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            return m1.Equals(m2);
        }

        public static bool operator !=(VideoCaptureConfig m1, VideoCaptureConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is VideoCaptureConfig))
            {
                return false;
            }
            // Returns false for null or any other type before delegating the property comparison.
            return JsonHelper.PublicInstancePropertiesEqual(this, (VideoCaptureConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
