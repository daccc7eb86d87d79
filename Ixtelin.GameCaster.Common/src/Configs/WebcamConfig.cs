/*
 * Holds the webcam list, the selected webcam index, and the transparency, chroma-key, RealSense,
 * threshold, key-color and enable settings as properties that raise change notifications. Position
 * 0 in the list stands for no webcam, so selecting index 0 or below turns IsEnable off.
 * SelectedWebcam is worked out from the list and the index on every read. The setters keep chroma
 * keying and RealSense from both being on. Equality follows the same JSON-helper pattern as
 * DeviceConfig.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Models;
using System;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class WebcamConfig : ObservableObjectBase
    {
        #region Binding Field
        private ObservableCollectionEX<Webcam> _webcams = new ObservableCollectionEX<Webcam>();
        public const string WebcamsPropertyName = "Webcams";   

        public const string SelectedWebcamIndexPropertyName = "SelectedWebcamIndex";
        private int _selectedWebcamIndex;

        public const string SelectedWebcamPropertyName = "SelectedWebcam";

        public const string TransparencyPropertyName = "Transparency";
        private int _Transparency;
        public const string IsChromakeyEnablePropertyName = "IsChromakeyEnable";
        private bool _IsChromakeyEnable;
        public const string IsRealsenseEnablePropertyName = "IsRealsenseEnable";
        private bool _IsRealsenseEnable;
        public const string ChromaThresholdPropertyName = "ChromaThreshold";
        private int _ChromaThreshold;
        #endregion
        #region Property
        public ObservableCollectionEX<Webcam> Webcams
        {
            get
            {
                return _webcams;
            }
            set
            {
                if (_webcams == value)
                    return;
                _webcams = value;
                RaisePropertyChanged(WebcamsPropertyName);
                
            }
        }

        public int SelectedWebcamIndex
        {
            get
            {
                return _selectedWebcamIndex;
            }

            set
            {
                if (_selectedWebcamIndex == value)
                    return;
                // The equality check runs before this clamp, so setting -1 while already at 0
                // still reassigns 0, turns IsEnable off and raises a change.
                if (value < 0)
                    value = 0;
                _selectedWebcamIndex = value;
                // Index 0 counts as the no-webcam entry (see IsNoneWebcam(int)), so selecting it
                // forces IsEnable to false; picking a higher index does not turn IsEnable back on.
                if (IsNoneWebcam(value))
                {
                    IsEnable = false;
                }
                RaisePropertyChanged(SelectedWebcamIndexPropertyName);
            }
        }

        /// <summary>
        /// Computed on each read and never raised by the index setter. Example: the list [w0, w1,
        /// w2] with index 2 gives w2, and index 5 gives w0. A single-item list gives w0 whatever
        /// the index, and an empty or null list gives null.
        /// </summary>
        public Webcam SelectedWebcam
        {
            get
            {
                var tmp = Webcams;
                if (tmp == null||tmp.Count ==0)
                    return null;
                if (SelectedWebcamIndex < tmp.Count && tmp.Count > 1)
                    return tmp[SelectedWebcamIndex < 0 ? 0 : SelectedWebcamIndex];
                else
                    return tmp[0];
            }
        }
     
        public int Transparency
        {
            get
            {
                return _Transparency;
            }
            set
            {
                if (_Transparency == value)
                    return;
                _Transparency = value;
                RaisePropertyChanged(TransparencyPropertyName);
            }
        }

        public bool IsChromakeyEnable
        {
            get
            {
                return _IsChromakeyEnable;
            }
            set
            {
                if (_IsChromakeyEnable == value)
                    return;
                _IsChromakeyEnable = value;
                // Enabling chroma keying turns RealSense off. That setter only cross-calls when
                // given true, so the pair never recurses.
                if (value == true)
                    IsRealsenseEnable = false;
                RaisePropertyChanged(IsChromakeyEnablePropertyName);
            }
        }

        /// <summary>
        /// A plain nullable auto-property: changes raise no notification, and null is a third state
        /// besides true and false.
        /// </summary>
        public bool? IsChromakeyEnablePro { get; set; }
        public bool IsRealsenseEnable
        {
            get
            {
                return _IsRealsenseEnable;
            }
            set
            {
                if (_IsRealsenseEnable == value)
                    return;
                _IsRealsenseEnable = value;
                // Mirror of the chroma-key rule: enabling RealSense switches chroma keying off.
                if (value == true)
                    IsChromakeyEnable = false;
                RaisePropertyChanged(IsRealsenseEnablePropertyName);
            }
        }

        public int ChromaThreshold
        {
            get
            {
                return _ChromaThreshold;
            }
            set
            {
                if (_ChromaThreshold == value)
                    return;
                _ChromaThreshold = value;
                RaisePropertyChanged(ChromaThresholdPropertyName);
            }
        }

        /// <summary>
        /// Indicates whether the webcam is enabled.
        /// </summary>
        public const string IsEnablePropertyName = "IsEnable";
        private bool _IsEnable;
        public bool IsEnable
        {
            get { return _IsEnable; }
            set
            {
                if (_IsEnable == value) return;
                _IsEnable = value;
                RaisePropertyChanged(IsEnablePropertyName);
            }
        }

        public const string ChromakeyPrimaryColorPropertyName = "ChromakeyPrimaryColor";
        private PrimaryColor _ChromakeyPrimaryColor;
        public PrimaryColor ChromakeyPrimaryColor
        {
            get { return _ChromakeyPrimaryColor; }
            set
            {
                if (_ChromakeyPrimaryColor == value) return;
                _ChromakeyPrimaryColor = value;
                RaisePropertyChanged(ChromakeyPrimaryColorPropertyName);
            }
        }
        #endregion
        #region Method
        public bool IsNoneWebcam(Webcam value)
        {
            // Compares the device Key, not its Name, with "none", ignoring case; a null webcam
            // also counts as none.
            return (value == null || string.Equals(value.Key, "none", StringComparison.InvariantCultureIgnoreCase));
        }
        public bool IsNoneWebcam(int index)
        {
            // Judges by position alone: index 0 or any negative index is none, whatever device
            // sits there.
            return (index <= 0);
        }

        /// <summary>
        /// Same pattern as DeviceConfig: reference identity first, then null checks cast to object
        /// so they do not re-enter this operator, then Equals.
        /// </summary>
        public static bool operator ==(WebcamConfig m1, WebcamConfig m2)
        {
            if (object.ReferenceEquals(m1, m2))
                return true;

            if (((object)m1 == null) || ((object)m2 == null))
                return false;

            return m1.Equals(m2);
        }

        public static bool operator !=(WebcamConfig m1, WebcamConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is WebcamConfig))
                return false;
            else
                return Common.Serializer.JsonHelper.PublicInstancePropertiesEqual(this, (WebcamConfig)obj);
        }
        /// <summary>
        /// The hash comes from the base class, not from the properties that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
