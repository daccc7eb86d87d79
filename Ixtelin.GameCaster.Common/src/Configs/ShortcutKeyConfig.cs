/*
 * Holds the user's hotkey assignments as strings, each paired with a boolean validity flag that
 * starts true. Setting a hotkey to a different string also sets its flag back to true, and that
 * goes through the flag's property. If the flag was false, its notification therefore fires before
 * the hotkey's own. Within this class a flag is only ever set to true, so a false value comes from
 * callers assigning it directly. Equality is delegated to
 * JsonHelper.PublicInstancePropertiesEqual, with == and != wrapping it.
 */
using System;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class ShortcutKeyConfig : ObservableObjectBase
    {
        /// <summary>
        /// This constant is the name passed to RaisePropertyChanged, so it must match the property
        /// name exactly for listeners keyed on that name to react.
        /// </summary>
        public const string ClickableOverlayHotkeyPropertyName = "ClickableOverlayHotkey";

        private string _ClickableOverlayHotkey;

        public string ClickableOverlayHotkey
        {
            get { return _ClickableOverlayHotkey; }
            set
            {
                // String == is an ordinal, case-sensitive value comparison, so changing only the
                // letter case of a hotkey counts as a change and resets its validity flag.
                if (_ClickableOverlayHotkey == value) return;
                _ClickableOverlayHotkey = value;
                // A newly entered key is treated as acceptable until something sets the flag to
                // false again. For example, with the flag false, assigning "F9" over "F8" sets it
                // true and raises ClickableOverlayHotkeyValid, then ClickableOverlayHotkey.
                ClickableOverlayHotkeyValid = true;
                RaisePropertyChanged(ClickableOverlayHotkeyPropertyName);
            }
        }

        /// <summary>
        /// Defaults to true, so a hotkey that was never assigned and is still null reports as
        /// valid.
        /// </summary>
        private bool clickableOverlayHotkeyValid = true;
        public const string ClickableOverlayHotkeyValidPropertyName = "ClickableOverlayHotkeyValid";

        public bool ClickableOverlayHotkeyValid
        {
            get { return clickableOverlayHotkeyValid; }
            set
            {
                // Assigning the current value returns early, so marking an already invalid hotkey
                // invalid again raises no further notification.
                if (clickableOverlayHotkeyValid == value) return;
                clickableOverlayHotkeyValid = value;
                RaisePropertyChanged(ClickableOverlayHotkeyValidPropertyName);
            }
        }

        public const string MuteMicHotkeyPropertyName = "MuteMicHotkey";

        private string _MuteMicHotkey;

        public string MuteMicHotkey
        {
            get { return _MuteMicHotkey; }
            set
            {
                // Assigning null over a set hotkey also counts as a change, since null and a
                // string compare unequal, and it resets the flag to true.
                if (_MuteMicHotkey == value) return;
                _MuteMicHotkey = value;
                // The flag is written through its property rather than its field, so listeners
                // bound to MuteMicHotkeyValid see the reset.
                MuteMicHotkeyValid = true;
                RaisePropertyChanged(MuteMicHotkeyPropertyName);
            }
        }

        private bool muteMicHotkeyValid = true;
        public const string MuteMicHotkeyValidPropertyName = "MuteMicHotkeyValid";

        /// <summary>
        /// Like every flag here, this is a plain settable value; nothing in this class derives it
        /// from the hotkey string.
        /// </summary>
        public bool MuteMicHotkeyValid
        {
            get { return muteMicHotkeyValid; }
            set
            {
                if (muteMicHotkeyValid == value) return;
                muteMicHotkeyValid = value;
                RaisePropertyChanged(MuteMicHotkeyValidPropertyName);
            }
        }

        public const string MuteSystemAudioHotkeyPropertyName = "MuteSystemAudioHotkey";

        private string _MuteSystemAudioHotkey;

        public string MuteSystemAudioHotkey
        {
            get { return _MuteSystemAudioHotkey; }
            set
            {
                // An unchanged string neither resets the flag nor notifies, so an invalid mark
                // survives re-assigning the same key.
                if (_MuteSystemAudioHotkey == value) return;
                _MuteSystemAudioHotkey = value;
                // The reset happens after the new string is stored, so a listener reacting to the
                // flag change already reads the new hotkey.
                MuteSystemAudioHotkeyValid = true;
                RaisePropertyChanged(MuteSystemAudioHotkeyPropertyName);
            }
        }

        private bool muteSystemAudioHotkeyValid = true;
        public const string MuteSystemAudioHotkeyValidPropertyName = "MuteSystemAudioHotkeyValid";

        public bool MuteSystemAudioHotkeyValid
        {
            get { return muteSystemAudioHotkeyValid; }
            set
            {
                if (muteSystemAudioHotkeyValid == value) return;
                muteSystemAudioHotkeyValid = value;
                RaisePropertyChanged(MuteSystemAudioHotkeyValidPropertyName);
            }
        }

        public const string PushToTalkHotkeyPropertyName = "PushToTalkHotkey";

        private string _PushToTalkHotkey;

        public string PushToTalkHotkey
        {
            get { return _PushToTalkHotkey; }
            set
            {
                // Same change test as the other hotkeys: a differing string, including null versus
                // a value, counts as a change.
                if (_PushToTalkHotkey == value) return;
                _PushToTalkHotkey = value;
                // The flag is reset before the hotkey notification is raised, so a listener on
                // PushToTalkHotkey sees the flag as true.
                PushToTalkHotkeyValid = true;
                RaisePropertyChanged(PushToTalkHotkeyPropertyName);
            }
        }

        private bool pushToTalkHotkeyValid = true;
        public const string PushToTalkHotkeyValidPropertyName = "PushToTalkHotkeyValid";

        public bool PushToTalkHotkeyValid
        {
            get { return pushToTalkHotkeyValid; }
            set
            {
                if (pushToTalkHotkeyValid == value) return;
                pushToTalkHotkeyValid = value;
                RaisePropertyChanged(PushToTalkHotkeyValidPropertyName);
            }
        }

        public const string ShowHideAnnotationHotkeyPropertyName = "ShowHideAnnotationHotkey";

        private string _ShowHideAnnotationHotkey;

        public string ShowHideAnnotationHotkey
        {
            get { return _ShowHideAnnotationHotkey; }
            set
            {
                if (_ShowHideAnnotationHotkey == value) return;
                _ShowHideAnnotationHotkey = value;
                // If the flag is already true, its setter returns early and only the
                // ShowHideAnnotationHotkey notification is raised.
                ShowHideAnnotationHotkeyValid = true;
                RaisePropertyChanged(ShowHideAnnotationHotkeyPropertyName);
            }
        }

        private bool showHideAnnotationHotkeyValid = true;
        public const string ShowHideAnnotationHotkeyValidPropertyName = "ShowHideAnnotationHotkeyValid";

        public bool ShowHideAnnotationHotkeyValid
        {
            get { return showHideAnnotationHotkeyValid; }
            set
            {
                if (showHideAnnotationHotkeyValid == value) return;
                showHideAnnotationHotkeyValid = value;
                RaisePropertyChanged(ShowHideAnnotationHotkeyValidPropertyName);
            }
        }

        public const string ShowHideFpsHotkeyPropertyName = "ShowHideFpsHotkey";

        private string _ShowHideFpsHotkey;

        public string ShowHideFpsHotkey
        {
            get { return _ShowHideFpsHotkey; }
            set
            {
                if (_ShowHideFpsHotkey == value) return;
                _ShowHideFpsHotkey = value;
                // The flag is marked valid on any actual change, whatever the string holds,
                // including an empty string.
                ShowHideFpsHotkeyValid = true;
                RaisePropertyChanged(ShowHideFpsHotkeyPropertyName);
            }
        }

        private bool showHideFpsHotkeyValid = true;
        public const string ShowHideFpsHotkeyValidPropertyName = "ShowHideFpsHotkeyValid";

        public bool ShowHideFpsHotkeyValid
        {
            get { return showHideFpsHotkeyValid; }
            set
            {
                if (showHideFpsHotkeyValid == value) return;
                showHideFpsHotkeyValid = value;
                RaisePropertyChanged(ShowHideFpsHotkeyValidPropertyName);
            }
        }

        public const string ShowHideOverlayHotkeyPropertyName = "ShowHideOverlayHotkey";

        private string _ShowHideOverlayHotkey;

        public string ShowHideOverlayHotkey
        {
            get { return _ShowHideOverlayHotkey; }
            set
            {
                if (_ShowHideOverlayHotkey == value) return;
                _ShowHideOverlayHotkey = value;
                // The order is store, reset flag, then notify for the hotkey. Listeners on either
                // property therefore observe a consistent pair.
                ShowHideOverlayHotkeyValid = true;
                RaisePropertyChanged(ShowHideOverlayHotkeyPropertyName);
            }
        }

        private bool showHideOverlayHotkeyValid = true;
        public const string ShowHideOverlayHotkeyValidPropertyName = "ShowHideOverlayHotkeyValid";

        public bool ShowHideOverlayHotkeyValid
        {
            get { return showHideOverlayHotkeyValid; }
            set
            {
                if (showHideOverlayHotkeyValid == value) return;
                showHideOverlayHotkeyValid = value;
                RaisePropertyChanged(ShowHideOverlayHotkeyValidPropertyName);
            }
        }

        public const string ShowHideTwitchChatHotkeyPropertyName = "ShowHideTwitchChatHotkey";

        private string _ShowHideTwitchChatHotkey;

        public string ShowHideTwitchChatHotkey
        {
            get { return _ShowHideTwitchChatHotkey; }
            set
            {
                if (_ShowHideTwitchChatHotkey == value) return;
                _ShowHideTwitchChatHotkey = value;
                // Resetting here means an invalid mark from an earlier key does not carry over to
                // the new one.
                ShowHideTwitchChatHotkeyValid = true;
                RaisePropertyChanged(ShowHideTwitchChatHotkeyPropertyName);
            }
        }

        private bool showHideTwitchChatHotkeyValid = true;
        public const string ShowHideTwitchChatHotkeyValidPropertyName = "ShowHideTwitchChatHotkeyValid";

        public bool ShowHideTwitchChatHotkeyValid
        {
            get { return showHideTwitchChatHotkeyValid; }
            set
            {
                if (showHideTwitchChatHotkeyValid == value) return;
                showHideTwitchChatHotkeyValid = value;
                RaisePropertyChanged(ShowHideTwitchChatHotkeyValidPropertyName);
            }
        }

        public const string ShowHideTwitchCommercialHotkeyPropertyName = "ShowHideTwitchCommercialHotkey";

        private string _ShowHideTwitchCommercialHotkey;

        public string ShowHideTwitchCommercialHotkey
        {
            get { return _ShowHideTwitchCommercialHotkey; }
            set
            {
                if (_ShowHideTwitchCommercialHotkey == value) return;
                _ShowHideTwitchCommercialHotkey = value;
                // As with the other pairs, the flag follows the hotkey only in this direction;
                // setting the flag never changes the hotkey string.
                ShowHideTwitchCommercialHotkeyValid = true;
                RaisePropertyChanged(ShowHideTwitchCommercialHotkeyPropertyName);
            }
        }

        private bool showHideTwitchCommercialHotkeyValid = true;
        public const string ShowHideTwitchCommercialHotkeyValidPropertyName = "ShowHideTwitchCommercialHotkeyValid";

        public bool ShowHideTwitchCommercialHotkeyValid
        {
            get { return showHideTwitchCommercialHotkeyValid; }
            set
            {
                if (showHideTwitchCommercialHotkeyValid == value) return;
                showHideTwitchCommercialHotkeyValid = value;
                RaisePropertyChanged(ShowHideTwitchCommercialHotkeyValidPropertyName);
            }
        }

        public const string ShowHideWebcamHotkeyPropertyName = "ShowHideWebcamHotkey";

        private string _ShowHideWebcamHotkey;

        public string ShowHideWebcamHotkey
        {
            get { return _ShowHideWebcamHotkey; }
            set
            {
                if (_ShowHideWebcamHotkey == value) return;
                _ShowHideWebcamHotkey = value;
                // Only a real change reaches this reset; re-assigning the same webcam key keeps
                // whatever validity value was set before.
                ShowHideWebcamHotkeyValid = true;
                RaisePropertyChanged(ShowHideWebcamHotkeyPropertyName);
            }
        }

        private bool showHideWebcamHotkeyValid = true;
        public const string ShowHideWebcamHotkeyValidPropertyName = "ShowHideWebcamHotkeyValid";

        public bool ShowHideWebcamHotkeyValid
        {
            get { return showHideWebcamHotkeyValid; }
            set
            {
                if (showHideWebcamHotkeyValid == value) return;
                showHideWebcamHotkeyValid = value;
                RaisePropertyChanged(ShowHideWebcamHotkeyValidPropertyName);
            }
        }

        public const string ScreenshotHotkeyPropertyName = "ScreenshotHotkey";

        private string _ScreenshotHotkey;

        public string ScreenshotHotkey
        {
            get { return _ScreenshotHotkey; }
            set
            {
                if (_ScreenshotHotkey == value) return;
                _ScreenshotHotkey = value;
                // With the flag false, assigning a new screenshot key raises two notifications:
                // ScreenshotHotkeyValid first, then ScreenshotHotkey.
                ScreenshotHotkeyValid = true;
                RaisePropertyChanged(ScreenshotHotkeyPropertyName);
            }
        }

        private bool screenshotHotkeyValid = true;
        public const string ScreenshotHotkeyValidPropertyName = "ScreenshotHotkeyValid";

        public bool ScreenshotHotkeyValid
        {
            get { return screenshotHotkeyValid; }
            set
            {
                if (screenshotHotkeyValid == value) return;
                screenshotHotkeyValid = value;
                RaisePropertyChanged(ScreenshotHotkeyValidPropertyName);
            }
        }

        public const string VideoCaptureHotKeyPropertyName = "VideoCaptureHotKey";

        private string _VideoCaptureHotKey;

        public string VideoCaptureHotKey
        {
            get { return _VideoCaptureHotKey; }
            set
            {
                if (_VideoCaptureHotKey == value) return;
                _VideoCaptureHotKey = value;
                // This pair spells "HotKey" with a capital K in both the property and the
                // constant, so bindings must use that exact spelling.
                VideoCaptureHotKeyValid = true;
                RaisePropertyChanged(VideoCaptureHotKeyPropertyName);
            }
        }

        private bool videoCaptureHotKeyValid = true;
        public const string VideoCaptureHotKeyValidPropertyName = "VideoCaptureHotKeyValid"; 

        public bool VideoCaptureHotKeyValid
        {
            get { return videoCaptureHotKeyValid; }
            set
            {
                if (videoCaptureHotKeyValid == value) return;
                videoCaptureHotKeyValid = value;
                RaisePropertyChanged(VideoCaptureHotKeyValidPropertyName);
            }
        }

        public const string StartStopStreamHotkeyPropertyName = "StartStopStreamHotkey";

        private string _StartStopStreamHotkey;

        public string StartStopStreamHotkey
        {
            get { return _StartStopStreamHotkey; }
            set
            {
                if (_StartStopStreamHotkey == value) return;
                _StartStopStreamHotkey = value;
                // An unchanged stream hotkey skips this reset, so the stream hotkey's validity is
                // left as it was.
                StartStopStreamHotkeyValid = true;
                RaisePropertyChanged(StartStopStreamHotkeyPropertyName);
            }
        }

        private bool startStopStreamHotkeyValid = true;
        public const string StartStopStreamHotkeyValidPropertyName = "StartStopStreamHotkeyValid"; 

        public bool StartStopStreamHotkeyValid
        {
            get { return startStopStreamHotkeyValid; }
            set
            {
                if (startStopStreamHotkeyValid == value) return;
                startStopStreamHotkeyValid = value;
                RaisePropertyChanged(StartStopStreamHotkeyValidPropertyName);
            }
        }

        public const string ShowHideBRBHotkeyPropertyName = "ShowHideBRBHotkey";

        private string _ShowHideBRBHotkey;

        public string ShowHideBRBHotkey
        {
            get { return _ShowHideBRBHotkey; }
            set
            {
                if (_ShowHideBRBHotkey == value) return;
                _ShowHideBRBHotkey = value;
                // As with every hotkey here, storing a different string marks it valid again
                // before the change is announced.
                ShowHideBRBHotkeyValid = true;
                RaisePropertyChanged(ShowHideBRBHotkeyPropertyName);
            }
        }

        private bool showHideBRBHotkeyValid = true;
        public const string ShowHideBRBHotkeyValidPropertyName = "ShowHideBRBHotkeyValid";

        /// <summary>
        /// Starts true through its field initializer, like the other flags.
        /// </summary>
        public bool ShowHideBRBHotkeyValid
        {
            get { return showHideBRBHotkeyValid; }
            set
            {
                if (showHideBRBHotkeyValid == value) return;
                showHideBRBHotkeyValid = value;
                RaisePropertyChanged(ShowHideBRBHotkeyValidPropertyName);
            }
        }

        public static bool operator ==(ShortcutKeyConfig m1, ShortcutKeyConfig m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            // Reaching this check means the references differ; if either one is null, they are
            // unequal. The object casts keep the test from re-entering this operator.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            return m1.Equals(m2);
        }

        public static bool operator !=(ShortcutKeyConfig m1, ShortcutKeyConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ShortcutKeyConfig))
            {
                return false;
            }
            // The comparison is delegated to the helper, so what counts as equal is whatever that
            // helper decides for this type's public instance properties.
            return JsonHelper.PublicInstancePropertiesEqual(this, (ShortcutKeyConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
