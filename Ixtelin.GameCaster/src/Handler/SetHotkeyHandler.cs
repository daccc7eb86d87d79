/*
 * Assigns a key from a JSON HotkeyParameter to one shortcut slot in the shortcut key config, and
 * the parameter's Type picks the slot. Each HotkeyType case writes exactly one config property.
 * The Key is stored as given, with no check for clashes with keys in other slots. A failed
 * deserialization returns a failed result, while a written or unmatched case returns null.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetHotkeyHandler : BaseHandler
    {
        public override string Command { get { return "SetHotkey"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HotkeyParameter hotkeyParameter = JsonHelper.JsonDeserialize<HotkeyParameter>(json);
            if (hotkeyParameter == null)
                return new HandleResult(false, null);

            // The config object is fetched once and written in place, so each change goes straight
            // into the shared AllConfig.
            var shortcutKeyConfig = FPSConfigManager.AllConfig.ShortcutKeyConfig;
            // For example, Type Mic sets MuteMicHotkey to the given Key; a Type without a case
            // leaves every slot unchanged.
            switch (hotkeyParameter.Type)
            {
                case HotkeyType.Annotation:
                    shortcutKeyConfig.ShowHideAnnotationHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.BRB:
                    shortcutKeyConfig.ShowHideBRBHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Chat:
                    shortcutKeyConfig.ShowHideTwitchChatHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.ClickableOverlay:
                    shortcutKeyConfig.ClickableOverlayHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Commercial:
                    shortcutKeyConfig.ShowHideTwitchCommercialHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.FPS:
                    shortcutKeyConfig.ShowHideFpsHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Mic:
                    shortcutKeyConfig.MuteMicHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Overlay:
                    shortcutKeyConfig.ShowHideOverlayHotkey = hotkeyParameter.Key;
                    break;
                // PushToTalk and Mic are separate slots; setting one does not clear or change the
                // other.
                case HotkeyType.PushToTalk:
                    shortcutKeyConfig.PushToTalkHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Screenshot:
                    shortcutKeyConfig.ScreenshotHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Streaming:
                    shortcutKeyConfig.StartStopStreamHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.SystemAudio:
                    shortcutKeyConfig.MuteSystemAudioHotkey = hotkeyParameter.Key;
                    break;
                case HotkeyType.VideoCapture:
                    shortcutKeyConfig.VideoCaptureHotKey = hotkeyParameter.Key;
                    break;
                case HotkeyType.Webcam:
                    shortcutKeyConfig.ShowHideWebcamHotkey = hotkeyParameter.Key;
                    break;
            }

            // Null comes back whether a slot was written or no case matched.
            return null;
        }
    }
}
