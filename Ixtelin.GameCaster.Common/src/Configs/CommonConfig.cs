/*
 * Holds general capture, overlay and audio settings as an observable object. Its setters ignore a
 * value equal to the current one and otherwise store it, then raise PropertyChanged with the
 * matching name constant. CaptureFileSaveDirectory is the setter with side effects: a non-null
 * value also rewrites ScreenShotSaveDir and VideoSaveDir beneath it. CustomSetting is stored
 * without notification, and its name is passed to JsonHelper.PublicInstancePropertiesEqual when
 * two instances are compared. AllConfig's CommonConfig setter relies on the resulting == to skip
 * assignments equal to the current instance.
 */
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using System;

namespace Ixtelin.GameCaster.Common.Configs
{
    /// <summary>
    /// Fields start at their type defaults: false for flags, zero for volumes, and null for
    /// strings, devices and IsShowBRBPro. For example, MicVolume is 0 on a new instance but 100 in
    /// the config that AllConfig.CreateDefaultConfig builds.
    /// </summary>
    public class CommonConfig : ObservableObjectBase
    {
        #region property IsEnableGamecast
        /// <summary>
        /// Each PropertyName constant is the exact string passed to RaisePropertyChanged, so
        /// listeners can match on the constant instead of repeating a literal.
        /// </summary>
        public const string IsEnableGamecastPropertyName = "IsEnableGamecast";
        private bool _IsEnableGamecast = default(bool);

        public bool IsEnableGamecast
        {
            get { return _IsEnableGamecast; }
            set
            {
                // Returning early keeps a repeated assignment from raising a notification. Every
                // notifying setter here stores the field before raising, so handlers read the new
                // value.
                if (_IsEnableGamecast == value)
                {
                    return;
                }

                _IsEnableGamecast = value;
                RaisePropertyChanged(IsEnableGamecastPropertyName);
            }
        }
        #endregion
        #region property IsShowOverlay
        public const string IsShowOverlayPropertyName = "IsShowOverlay";
        private bool _IsShowOverlay = default(bool);

        public bool IsShowOverlay
        {
            get { return _IsShowOverlay; }
            set
            {
                if (_IsShowOverlay == value)
                {
                    return;
                }

                _IsShowOverlay = value;
                RaisePropertyChanged(IsShowOverlayPropertyName);
            }
        }
        #endregion
        #region property IsPressToTalk
        public const string IsPressToTalkPropertyName = "IsPressToTalk";
        private bool _IsPressToTalk = default(bool);

        public bool IsPressToTalk
        {
            get { return _IsPressToTalk; }
            set
            {
                if (_IsPressToTalk == value)
                {
                    return;
                }

                _IsPressToTalk = value;
                RaisePropertyChanged(IsPressToTalkPropertyName);
            }
        }
        #endregion

        #region property WaterMarkImagePath
        public const string WaterMarkImagePathPropertyName = "WaterMarkImagePath";
        /// <summary>
        /// The path starts null and CreateDefaultConfig leaves it null. The setter stores any
        /// string without checking that it names an existing file.
        /// </summary>
        private string _WaterMarkImagePath = default(string);

        public string WaterMarkImagePath
        {
            get { return _WaterMarkImagePath; }
            set
            {
                if (_WaterMarkImagePath == value)
                {
                    return;
                }

                _WaterMarkImagePath = value;
                RaisePropertyChanged(WaterMarkImagePathPropertyName);
            }
        }
        #endregion
        /// <summary>
        /// This auto-property has no change notification, unlike its neighbours, and starts at its
        /// type's default value.
        /// </summary>
        public WatermarkPosition WatermarkPosition { get; set; }
        #region property BRBImagePath
        public const string BRBImagePathPropertyName = "BRBImagePath";
        /// <summary>
        /// Like WaterMarkImagePath, this starts null, is not set by CreateDefaultConfig, and
        /// accepts any string unchecked.
        /// </summary>
        private string _BRBImagePath = default(string);

        public string BRBImagePath
        {
            get { return _BRBImagePath; }
            set
            {
                if (_BRBImagePath == value)
                {
                    return;
                }

                _BRBImagePath = value;
                RaisePropertyChanged(BRBImagePathPropertyName);
            }
        }
        #endregion
        #region property IsShowBRB
        public const string IsShowBRBPropertyName = "IsShowBRB";
        private bool _IsShowBRB = default(bool);

        public bool IsShowBRB
        {
            get { return _IsShowBRB; }
            set
            {
                if (_IsShowBRB == value)
                {
                    return;
                }

                _IsShowBRB = value;
                RaisePropertyChanged(IsShowBRBPropertyName);
            }
        }
        #endregion
        #region property IsShowBRBPro
        public const string IsShowBRBProPropertyName = "IsShowBRBPro";
        /// <summary>
        /// The flag is nullable, so it has three states and starts as null. The lifted == in the
        /// setter treats two nulls as equal and treats null as unequal to both true and false.
        /// </summary>
        private bool? _IsShowBRBPro = default;

        public bool? IsShowBRBPro
        {
            get { return _IsShowBRBPro; }
            set
            {
                if (_IsShowBRBPro == value)
                {
                    return;
                }

                _IsShowBRBPro = value;
                RaisePropertyChanged(IsShowBRBProPropertyName);
            }
        }
        #endregion
        #region property IsShowWatermark
        public const string IsShowWatermarkPropertyName = "IsShowWatermark";
        private bool _IsShowWatermark = default(bool);

        public bool IsShowWatermark
        {
            get { return _IsShowWatermark; }
            set
            {
                if (_IsShowWatermark == value)
                {
                    return;
                }

                _IsShowWatermark = value;
                RaisePropertyChanged(IsShowWatermarkPropertyName);
            }
        }
        #endregion
        #region property CaptureFileSaveDirectory
        public const string CaptureFileSaveDirectoryPropertyName = "CaptureFileSaveDirectory";

        private string captureFileSaveDirectory = null;

        public string CaptureFileSaveDirectory
        {
            get { return captureFileSaveDirectory; }
            set
            {
                // String == compares contents, so reassigning the same path text returns here
                // without touching the sub-directories.
                if (captureFileSaveDirectory == value)
                {
                    return;
                }

                // A null value clears only this property; ScreenShotSaveDir and VideoSaveDir keep
                // their previous paths. Any non-null value overwrites both, including custom ones
                // set earlier. For example, D:\Capture gives D:\Capture\Screenshots and
                // D:\Capture\Videos.
                if (value != null)
                {
                    /// Update sub-directory when parent changes
                    this.ScreenShotSaveDir = System.IO.Path.Combine(value, "Screenshots");
                    this.VideoSaveDir = System.IO.Path.Combine(value, "Videos");
                }

                // The sub-directory setters run before this field is stored, so their
                // PropertyChanged events fire first. A handler reading CaptureFileSaveDirectory
                // during those events still sees the old value, and the parent's own event is
                // raised last.
                captureFileSaveDirectory = value;
                RaisePropertyChanged(CaptureFileSaveDirectoryPropertyName);
            }
        }
        #endregion
        #region property ScreenShotSaveDir
        public const string ScreenShotSaveDirPropertyName = "ScreenShotSaveDir";
        private string _ScreenShotSaveDir;
        /// <summary>
        /// This can be set on its own without changing CaptureFileSaveDirectory, but the next
        /// non-null assignment to CaptureFileSaveDirectory replaces it.
        /// </summary>
        public string ScreenShotSaveDir
        {
            get { return _ScreenShotSaveDir; }
            set
            {
                if (_ScreenShotSaveDir == value)
                {
                    return;
                }

                _ScreenShotSaveDir = value;
                RaisePropertyChanged(ScreenShotSaveDirPropertyName);
            }
        }
        #endregion
        #region property VideoSaveDir
        public const string VideoSaveDirPropertyName = "VideoSaveDir";
        private string _VideoSaveDir;
        /// <summary>
        /// As with ScreenShotSaveDir, a direct assignment is independent, but the next non-null
        /// CaptureFileSaveDirectory overwrites it.
        /// </summary>
        public string VideoSaveDir
        {
            get { return _VideoSaveDir; }
            set
            {
                if (_VideoSaveDir == value)
                {
                    return;
                }

                _VideoSaveDir = value;
                RaisePropertyChanged(VideoSaveDirPropertyName);
            }
        }
        #endregion

        #region implicit property SelectedSpeaker
        public const string SelectedSpeakerPropertyName = "SelectedSpeaker";
        private Speaker selectedSpeaker = default(Speaker);

        [Obsolete("Should use deviceConfig SelecctedId")]
        public Speaker SelectedSpeaker
        {
            get { return selectedSpeaker; }
            set
            {
                // This == is Speaker's overload, which compares only Id and Name. Assigning a
                // different Speaker with the same Id and Name but other fields changed keeps the
                // old instance and raises nothing.
                if (selectedSpeaker == value)
                {
                    return;
                }

                selectedSpeaker = value;
                RaisePropertyChanged(SelectedSpeakerPropertyName);
            }
        }

        #endregion

        #region implicit property SelectedMicrophone
        public const string SelectedMicrophonePropertyName = "SelectedMicrophone";
        private Microphone selectedMicrophone = default(Microphone);

        [Obsolete("Should use deviceConfig SelecctedId")]
        public Microphone SelectedMicrophone
        {
            get { return selectedMicrophone; }
            set
            {
                // Microphone's == likewise compares only Id and Name, so a replacement that
                // matches on both is ignored.
                if (selectedMicrophone == value)
                {
                    return;
                }

                selectedMicrophone = value;
                RaisePropertyChanged(SelectedMicrophonePropertyName);
            }
        }

        #endregion

        #region property LanguageType
        public const string LanguageTypePropertyName = "LanguageType";
        /// <summary>
        /// The value starts at its type's default, and CreateDefaultConfig does not change it.
        /// </summary>
        private LanguageType _LanguageType = default(LanguageType);

        public LanguageType LanguageType
        {
            get { return _LanguageType; }
            set
            {
                if (_LanguageType == value)
                {
                    return;
                }

                _LanguageType = value;
                RaisePropertyChanged(LanguageTypePropertyName);
            }
        }
        #endregion
        #region property Theme
        public const string ThemePropertyName = "Theme";
        /// <summary>
        /// This is null until set and is separate from ConsoleViewerConfig's own Theme property.
        /// </summary>
        private string _Theme = default(string);

        public string Theme
        {
            get { return _Theme; }
            set
            {
                if (_Theme == value)
                {
                    return;
                }

                _Theme = value;
                RaisePropertyChanged(ThemePropertyName);
            }
        }
        #endregion
        #region property RecordAudio
        public const string RecordAudioPropertyName = "RecordAudio";
        private bool _RecordAudio = default(bool);

        public bool RecordAudio
        {
            get { return _RecordAudio; }
            set
            {
                if (_RecordAudio == value)
                {
                    return;
                }

                _RecordAudio = value;
                RaisePropertyChanged(RecordAudioPropertyName);
            }
        }
        #endregion
        #region property RecordMic
        public const string RecordMicPropertyName = "RecordMic";
        private bool _RecordMic = default(bool);

        public bool RecordMic
        {
            get { return _RecordMic; }
            set
            {
                if (_RecordMic == value)
                {
                    return;
                }

                _RecordMic = value;
                RaisePropertyChanged(RecordMicPropertyName);
            }
        }
        #endregion
        #region property MicVolume
        public const string MicVolumePropertyName = "MicVolume";
        /// <summary>
        /// The setter has no range check, so any int, including a negative one, is stored as given.
        /// </summary>
        private int _MicVolume = default(int);

        public int MicVolume
        {
            get { return _MicVolume; }
            set
            {
                if (_MicVolume == value)
                {
                    return;
                }

                _MicVolume = value;
                RaisePropertyChanged(MicVolumePropertyName);
            }
        }
        #endregion
        #region property SpeakerVolume
        public const string SpeakerVolumePropertyName = "SpeakerVolume";
        /// <summary>
        /// Like MicVolume, this is unchecked; CreateDefaultConfig starts both volumes at 100.
        /// </summary>
        private int _SpeakerVolume = default(int);

        public int SpeakerVolume
        {
            get { return _SpeakerVolume; }
            set
            {
                if (_SpeakerVolume == value)
                {
                    return;
                }

                _SpeakerVolume = value;
                RaisePropertyChanged(SpeakerVolumePropertyName);
            }
        }
        #endregion
        #region property AllowGameSwitching
        public const string AllowGameSwitchingPropertyName = "AllowGameSwitching";
        private bool _AllowGameSwitching = false;

        public bool AllowGameSwitching
        {
            get { return _AllowGameSwitching; }
            set
            {
                if (_AllowGameSwitching == value)
                {
                    return;
                }

                _AllowGameSwitching = value;
                RaisePropertyChanged(AllowGameSwitchingPropertyName);
            }
        }
        #endregion
        #region property OnlyCaptureGame
        public const string OnlyCaptureGamePropertyName = "OnlyCaptureGame";
        private bool _OnlyCaptureGame = default(bool);

        public bool OnlyCaptureGame
        {
            get { return _OnlyCaptureGame; }
            set
            {
                if (_OnlyCaptureGame == value)
                {
                    return;
                }

                _OnlyCaptureGame = value;
                RaisePropertyChanged(OnlyCaptureGamePropertyName);
            }
        }
        #endregion

        #region property CustomSetting
        public const string CustomSettingPropertyName = "CustomSetting";
        private string _CustomSetting = default(string);

        public string CustomSetting
        {
            get { return _CustomSetting; }
            set
            {
                if (_CustomSetting == value)
                {   
                    return;
                }

                // Unlike the other setters in this class, this one stores the value without
                // raising PropertyChanged, so bindings are not told of the change.
                _CustomSetting = value;
            }
        }
        #endregion

        /// <summary>
        /// The checks use the is-null pattern because == on two CommonConfig operands would reenter
        /// this operator. Two nulls are equal, one null is unequal, and otherwise Equals decides.
        /// </summary>
        public static bool operator ==(CommonConfig m1, CommonConfig m2)
        {
            if (m1 is null && m2 is null)
            {
                return true;
            }
            else if ((m1 is null && m2 is not null) || (m1 is not null && m2 is null))
            {
                return false;
            }
            return m1.Equals(m2);
        }

        public static bool operator !=(CommonConfig m1, CommonConfig m2)
        {
            return !(m1 == m2);
        }

        /// <summary>
        /// A null or non-CommonConfig argument returns false. Otherwise both instances and
        /// CustomSettingPropertyName are handed to JsonHelper.PublicInstancePropertiesEqual, whose
        /// result is returned.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CommonConfig))
                return false;

            return JsonHelper.PublicInstancePropertiesEqual<CommonConfig>(this, (CommonConfig)obj, CustomSettingPropertyName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
