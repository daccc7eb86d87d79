/*
 * Defines five Avro specific records, each describing one group of capture-module settings:
 * general switches, screenshot and video capture, webcam and audio devices, the frame-rate
 * overlay, and a last pair of flags. All five follow the same pattern: a static schema parsed from
 * JSON, private backing fields behind plain properties, and Get/Put switches that map schema field
 * positions to those properties for the Apache Avro specific reader and writer. The classes share
 * no state and none refers to another, so each can be serialized on its own. Within each class the
 * schema field order, the switch cases and the backing fields must stay aligned.
 */
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    /// <summary>
    /// Seven fields, all booleans except the overlay shortcut key at position 3, which is the only
    /// one that may be null.
    /// </summary>
    public class GameCasterBasicConfig : ISpecificRecord
    {
        #region Member Variables
        private bool _IsEnableGamecaster;
        private bool _IsShowOverlayByDefault;
        private bool _IsIncludeOverlayInStreamsAndCaptures;
        /// <summary>
        /// Nullable in the schema, and a null value is written as the union's null branch rather
        /// than as an empty string.
        /// </summary>
        private string _ShowHideOverlayShortcutKey;
        private bool _IsAllowGameSwitching;
        private bool _IsShowPersonalisedLogo;
        private bool _IsShowBRBScreen;
        #endregion

        #region Definitions
        /// <summary>
        /// The boolean fields have no null branch, so an instance that was never filled in encodes
        /// all six booleans as false and the shortcut key as null.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCasterBasicConfig\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"IsEnableGamecaster\",\"type\":\"boolean\"},{\"name\":\"IsShowOverlayByDefault\",\"type\":\"boolean\"},{\"name\":\"IsIncludeOverlayInStreamsAndCaptures\",\"type\":\"boolean\"},{\"name\":\"ShowHideOverlayShortcutKey\",\"type\":[\"string\",\"null\"]},{\"name\":\"IsAllowGameSwitching\",\"type\":\"boolean\"},{\"name\":\"IsShowPersonalisedLogo\",\"type\":\"boolean\"},{\"name\":\"IsShowBRBScreen\",\"type\":\"boolean\"}]}");
        /// <summary>
        /// Virtual and backed by the shared static schema, so every instance reports the same
        /// schema object unless a subclass overrides this.
        /// </summary>
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCasterBasicConfig._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public bool IsEnableGamecaster
        {
            get
            {
                return _IsEnableGamecaster;
            }
            set
            {
                _IsEnableGamecaster = value;
            }
        }
        public bool IsShowOverlayByDefault
        {
            get
            {
                return _IsShowOverlayByDefault;
            }
            set
            {
                _IsShowOverlayByDefault = value;
            }
        }
        public bool IsIncludeOverlayInStreamsAndCaptures
        {
            get
            {
                return _IsIncludeOverlayInStreamsAndCaptures;
            }
            set
            {
                _IsIncludeOverlayInStreamsAndCaptures = value;
            }
        }
        public string ShowHideOverlayShortcutKey
        {
            get
            {
                return _ShowHideOverlayShortcutKey;
            }
            set
            {
                _ShowHideOverlayShortcutKey = value;
            }
        }
        public bool IsAllowGameSwitching
        {
            get
            {
                return _IsAllowGameSwitching;
            }
            set
            {
                _IsAllowGameSwitching = value;
            }
        }
        public bool IsShowPersonalisedLogo
        {
            get
            {
                return _IsShowPersonalisedLogo;
            }
            set
            {
                _IsShowPersonalisedLogo = value;
            }
        }
        public bool IsShowBRBScreen
        {
            get
            {
                return _IsShowBRBScreen;
            }
            set
            {
                _IsShowBRBScreen = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Position 3 returns the string unchanged and every other position returns a boxed bool;
        /// for example Get(4) yields the IsAllowGameSwitching value.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsEnableGamecaster;
                case 1: return this.IsShowOverlayByDefault;
                case 2: return this.IsIncludeOverlayInStreamsAndCaptures;
                case 3: return this.ShowHideOverlayShortcutKey;
                case 4: return this.IsAllowGameSwitching;
                case 5: return this.IsShowPersonalisedLogo;
                case 6: return this.IsShowBRBScreen;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// Positions 0 to 2 and 4 to 6 unbox to bool, so null or a non-bool value there throws,
        /// while position 3 accepts null; an index of 7 or more, or below 0, reaches the default
        /// case.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsEnableGamecaster = (System.Boolean)fieldValue; break;
                case 1: this.IsShowOverlayByDefault = (System.Boolean)fieldValue; break;
                case 2: this.IsIncludeOverlayInStreamsAndCaptures = (System.Boolean)fieldValue; break;
                case 3: this.ShowHideOverlayShortcutKey = (System.String)fieldValue; break;
                case 4: this.IsAllowGameSwitching = (System.Boolean)fieldValue; break;
                case 5: this.IsShowPersonalisedLogo = (System.Boolean)fieldValue; break;
                case 6: this.IsShowBRBScreen = (System.Boolean)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
    /// <summary>
    /// Ten capture settings: positions 0 to 3, 7 and 9 are nullable strings, positions 4 and 8 are
    /// enums, 5 is a boolean and 6 is a 32-bit int, and none of those last four can be null in the
    /// encoded record.
    /// </summary>
    public class GameCasterCaptureConfig : ISpecificRecord
    {
        #region Member Variables
        /// <summary>
        /// The shortcut and location strings at positions 0 to 2 are independent nullable unions,
        /// and nothing in this record checks their format.
        /// </summary>
        private string _ScreenshotShortcutKey;
        private string _StartStopVideoRecordingShortcutKey;
        private string _SaveLocation;
        private string _ScreenshotPictureType;
        /// <summary>
        /// Encoded as the index of its symbol in the schema's two-symbol list, so the first symbol
        /// is written as 0 and the second as 1.
        /// </summary>
        private ScreenshotCaptureModes _ScreenshotCaptureMode;
        private bool _IsAutomaticVideoCaptureSetting;
        /// <summary>
        /// An Avro int, written as a variable-length zig-zag encoded 32-bit value, so zero, the
        /// value an instance that never set it sends, takes a single byte.
        /// </summary>
        private int _VideoFPS;
        /// <summary>
        /// Kept as free text, with no parsing of width or height, and may be null.
        /// </summary>
        private string _VideoResolution;
        /// <summary>
        /// The schema lists four symbols, and the encoded value is the symbol's position in that
        /// list, so the third symbol is written as 2.
        /// </summary>
        private VideoQualities _VideoQuality;
        private string _VideoCodec;
        #endregion

        #region Definitions
        /// <summary>
        /// Declares both enum types inline, so this record's schema parses on its own without
        /// needing any other schema from this file.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCasterCaptureConfig\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"ScreenshotShortcutKey\",\"type\":[\"string\",\"null\"]},{\"name\":\"StartStopVideoRecordingShortcutKey\",\"type\":[\"string\",\"null\"]},{\"name\":\"SaveLocation\",\"type\":[\"string\",\"null\"]},{\"name\":\"ScreenshotPictureType\",\"type\":[\"string\",\"null\"]},{\"name\":\"ScreenshotCaptureMode\",\"type\":{\"type\":\"enum\",\"name\":\"ScreenshotCaptureModes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"FullScreen\",\"Windowed\"]}},{\"name\":\"IsAutomaticVideoCaptureSetting\",\"type\":\"boolean\"},{\"name\":\"VideoFPS\",\"type\":\"int\"},{\"name\":\"VideoResolution\",\"type\":[\"string\",\"null\"]},{\"name\":\"VideoQuality\",\"type\":{\"type\":\"enum\",\"name\":\"VideoQualities\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"Standard\",\"High\",\"VeryHigh\",\"UltraHigh\"]}},{\"name\":\"VideoCodec\",\"type\":[\"string\",\"null\"]}]}");
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCasterCaptureConfig._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public string ScreenshotShortcutKey
        {
            get
            {
                return _ScreenshotShortcutKey;
            }
            set
            {
                _ScreenshotShortcutKey = value;
            }
        }
        public string StartStopVideoRecordingShortcutKey
        {
            get
            {
                return _StartStopVideoRecordingShortcutKey;
            }
            set
            {
                _StartStopVideoRecordingShortcutKey = value;
            }
        }
        public string SaveLocation
        {
            get
            {
                return _SaveLocation;
            }
            set
            {
                _SaveLocation = value;
            }
        }
        public string ScreenshotPictureType
        {
            get
            {
                return _ScreenshotPictureType;
            }
            set
            {
                _ScreenshotPictureType = value;
            }
        }
        public ScreenshotCaptureModes ScreenshotCaptureMode
        {
            get
            {
                return _ScreenshotCaptureMode;
            }
            set
            {
                _ScreenshotCaptureMode = value;
            }
        }
        public bool IsAutomaticVideoCaptureSetting
        {
            get
            {
                return _IsAutomaticVideoCaptureSetting;
            }
            set
            {
                _IsAutomaticVideoCaptureSetting = value;
            }
        }
        public int VideoFPS
        {
            get
            {
                return _VideoFPS;
            }
            set
            {
                _VideoFPS = value;
            }
        }
        public string VideoResolution
        {
            get
            {
                return _VideoResolution;
            }
            set
            {
                _VideoResolution = value;
            }
        }
        public VideoQualities VideoQuality
        {
            get
            {
                return _VideoQuality;
            }
            set
            {
                _VideoQuality = value;
            }
        }
        public string VideoCodec
        {
            get
            {
                return _VideoCodec;
            }
            set
            {
                _VideoCodec = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get(6) returns VideoFPS boxed as an int and Get(9) returns the codec string, which may
        /// be null.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.ScreenshotShortcutKey;
                case 1: return this.StartStopVideoRecordingShortcutKey;
                case 2: return this.SaveLocation;
                case 3: return this.ScreenshotPictureType;
                case 4: return this.ScreenshotCaptureMode;
                case 5: return this.IsAutomaticVideoCaptureSetting;
                case 6: return this.VideoFPS;
                case 7: return this.VideoResolution;
                case 8: return this.VideoQuality;
                case 9: return this.VideoCodec;
                // Covers every index from 10 up and every negative index, and names the bad index
                // in the message.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// Position 6 needs a boxed Int32: a boxed long or short, even holding a small number,
        /// makes the unboxing cast throw InvalidCastException. Enum positions 4 and 8 need values
        /// that unbox to their enum types.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ScreenshotShortcutKey = (System.String)fieldValue; break;
                case 1: this.StartStopVideoRecordingShortcutKey = (System.String)fieldValue; break;
                case 2: this.SaveLocation = (System.String)fieldValue; break;
                case 3: this.ScreenshotPictureType = (System.String)fieldValue; break;
                case 4: this.ScreenshotCaptureMode = (ScreenshotCaptureModes)fieldValue; break;
                case 5: this.IsAutomaticVideoCaptureSetting = (System.Boolean)fieldValue; break;
                case 6: this.VideoFPS = (System.Int32)fieldValue; break;
                case 7: this.VideoResolution = (System.String)fieldValue; break;
                case 8: this.VideoQuality = (VideoQualities)fieldValue; break;
                case 9: this.VideoCodec = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
    /// <summary>
    /// Ten webcam and audio settings: the first three are booleans, position 5 is an enum, and the
    /// six remaining strings may each be null.
    /// </summary>
    public class GameCasterDevicesConfig : ISpecificRecord
    {
        #region Member Variables
        private bool _IsEnableWebcam;
        private bool _IsEnableMicrophoneSound;
        private bool _IsEnableSpeakerAudio;
        private string _WebcamSource;
        private string _WebcamChromaKey;
        /// <summary>
        /// Its schema enum has three symbols, one of them named ChromaKey, and is encoded by symbol
        /// index; the schema does not tie it to WebcamChromaKey, which is written whatever mode is
        /// set.
        /// </summary>
        private WebcamBackgroundModes _WebcamBackgroundMode;
        private string _AudioDeviceName;
        private string _MicophoneDeviceName;
        /// <summary>
        /// Both shortcut keys are plain nullable strings, and nothing in this record checks that
        /// they differ from each other.
        /// </summary>
        private string _MuteUnmuteMicrophoneShortcutKey;
        private string _PushToTalkShortcutKey;
        #endregion

        #region Definitions
        /// <summary>
        /// Declares WebcamBackgroundModes inline, so this record's schema parses without reference
        /// to the other schemas in this file.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCasterDevicesConfig\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"IsEnableWebcam\",\"type\":\"boolean\"},{\"name\":\"IsEnableMicrophoneSound\",\"type\":\"boolean\"},{\"name\":\"IsEnableSpeakerAudio\",\"type\":\"boolean\"},{\"name\":\"WebcamSource\",\"type\":[\"string\",\"null\"]},{\"name\":\"WebcamChromaKey\",\"type\":[\"string\",\"null\"]},{\"name\":\"WebcamBackgroundMode\",\"type\":{\"type\":\"enum\",\"name\":\"WebcamBackgroundModes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"Original\",\"IntelRealSenseDynamicBackgroundRemoval\",\"ChromaKey\"]}},{\"name\":\"AudioDeviceName\",\"type\":[\"string\",\"null\"]},{\"name\":\"MicophoneDeviceName\",\"type\":[\"string\",\"null\"]},{\"name\":\"MuteUnmuteMicrophoneShortcutKey\",\"type\":[\"string\",\"null\"]},{\"name\":\"PushToTalkShortcutKey\",\"type\":[\"string\",\"null\"]}]}");
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCasterDevicesConfig._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public bool IsEnableWebcam
        {
            get
            {
                return _IsEnableWebcam;
            }
            set
            {
                _IsEnableWebcam = value;
            }
        }
        public bool IsEnableMicrophoneSound
        {
            get
            {
                return _IsEnableMicrophoneSound;
            }
            set
            {
                _IsEnableMicrophoneSound = value;
            }
        }
        public bool IsEnableSpeakerAudio
        {
            get
            {
                return _IsEnableSpeakerAudio;
            }
            set
            {
                _IsEnableSpeakerAudio = value;
            }
        }
        public string WebcamSource
        {
            get
            {
                return _WebcamSource;
            }
            set
            {
                _WebcamSource = value;
            }
        }
        public string WebcamChromaKey
        {
            get
            {
                return _WebcamChromaKey;
            }
            set
            {
                _WebcamChromaKey = value;
            }
        }
        public WebcamBackgroundModes WebcamBackgroundMode
        {
            get
            {
                return _WebcamBackgroundMode;
            }
            set
            {
                _WebcamBackgroundMode = value;
            }
        }
        public string AudioDeviceName
        {
            get
            {
                return _AudioDeviceName;
            }
            set
            {
                _AudioDeviceName = value;
            }
        }
        public string MicophoneDeviceName
        {
            get
            {
                return _MicophoneDeviceName;
            }
            set
            {
                _MicophoneDeviceName = value;
            }
        }
        public string MuteUnmuteMicrophoneShortcutKey
        {
            get
            {
                return _MuteUnmuteMicrophoneShortcutKey;
            }
            set
            {
                _MuteUnmuteMicrophoneShortcutKey = value;
            }
        }
        public string PushToTalkShortcutKey
        {
            get
            {
                return _PushToTalkShortcutKey;
            }
            set
            {
                _PushToTalkShortcutKey = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Positions 0 to 2 come back boxed as bool and position 5 boxed as the enum, while the
        /// rest are strings returned unchanged.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsEnableWebcam;
                case 1: return this.IsEnableMicrophoneSound;
                case 2: return this.IsEnableSpeakerAudio;
                case 3: return this.WebcamSource;
                case 4: return this.WebcamChromaKey;
                case 5: return this.WebcamBackgroundMode;
                case 6: return this.AudioDeviceName;
                case 7: return this.MicophoneDeviceName;
                case 8: return this.MuteUnmuteMicrophoneShortcutKey;
                case 9: return this.PushToTalkShortcutKey;
                // Valid positions here run from 0 to 9, so 10 or any negative number lands in this
                // case.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// String positions 3, 4 and 6 to 9 take the reference as given, with null allowed, while
        /// the bool and enum positions throw on null; for example Put(7, "x") sets
        /// MicophoneDeviceName.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsEnableWebcam = (System.Boolean)fieldValue; break;
                case 1: this.IsEnableMicrophoneSound = (System.Boolean)fieldValue; break;
                case 2: this.IsEnableSpeakerAudio = (System.Boolean)fieldValue; break;
                case 3: this.WebcamSource = (System.String)fieldValue; break;
                case 4: this.WebcamChromaKey = (System.String)fieldValue; break;
                case 5: this.WebcamBackgroundMode = (WebcamBackgroundModes)fieldValue; break;
                case 6: this.AudioDeviceName = (System.String)fieldValue; break;
                case 7: this.MicophoneDeviceName = (System.String)fieldValue; break;
                case 8: this.MuteUnmuteMicrophoneShortcutKey = (System.String)fieldValue; break;
                case 9: this.PushToTalkShortcutKey = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
    /// <summary>
    /// Two fields: a boolean at position 0 and a nullable shortcut-key string at position 1.
    /// </summary>
    public class GameCasterFPSConfig : ISpecificRecord
    {
        #region Member Variables
        private bool _IsShowFPSOverlay;
        private string _ShowHideFPSShortcutKey;
        #endregion

        #region Definitions
        /// <summary>
        /// No enums, so this schema holds only the record, one boolean and one string-or-null
        /// union.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCasterFPSConfig\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"IsShowFPSOverlay\",\"type\":\"boolean\"},{\"name\":\"ShowHideFPSShortcutKey\",\"type\":[\"string\",\"null\"]}]}");
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCasterFPSConfig._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public bool IsShowFPSOverlay
        {
            get
            {
                return _IsShowFPSOverlay;
            }
            set
            {
                _IsShowFPSOverlay = value;
            }
        }
        public string ShowHideFPSShortcutKey
        {
            get
            {
                return _ShowHideFPSShortcutKey;
            }
            set
            {
                _ShowHideFPSShortcutKey = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only 0 and 1 are valid, so Get(2) already throws AvroRuntimeException.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsShowFPSOverlay;
                case 1: return this.ShowHideFPSShortcutKey;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// A null at position 1 clears the shortcut key, but a null at position 0 throws when
        /// unboxed to bool.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsShowFPSOverlay = (System.Boolean)fieldValue; break;
                case 1: this.ShowHideFPSShortcutKey = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
    /// <summary>
    /// Two boolean settings and no nullable fields, so every encoded instance carries exactly two
    /// bytes of field data, one per boolean.
    /// </summary>
    public class GameCasterSimbaConfig : ISpecificRecord
    {
        #region Member Variables
        private bool _IsSendAudioToStreamOnly;
        private bool _IsKeepAspectRatio;
        #endregion

        #region Definitions
        /// <summary>
        /// Both fields are plain booleans, so this schema has no unions and no named types besides
        /// the record itself.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCasterSimbaConfig\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"IsSendAudioToStreamOnly\",\"type\":\"boolean\"},{\"name\":\"IsKeepAspectRatio\",\"type\":\"boolean\"}]}");
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCasterSimbaConfig._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public bool IsSendAudioToStreamOnly
        {
            get
            {
                return _IsSendAudioToStreamOnly;
            }
            set
            {
                _IsSendAudioToStreamOnly = value;
            }
        }
        public bool IsKeepAspectRatio
        {
            get
            {
                return _IsKeepAspectRatio;
            }
            set
            {
                _IsKeepAspectRatio = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get(0) returns IsSendAudioToStreamOnly and Get(1) returns IsKeepAspectRatio, each boxed;
        /// any other position throws.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.IsSendAudioToStreamOnly;
                case 1: return this.IsKeepAspectRatio;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// Both positions unbox to bool, so a null or non-bool value throws before the assignment
        /// runs and the earlier value stays in place.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.IsSendAudioToStreamOnly = (System.Boolean)fieldValue; break;
                case 1: this.IsKeepAspectRatio = (System.Boolean)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
}
