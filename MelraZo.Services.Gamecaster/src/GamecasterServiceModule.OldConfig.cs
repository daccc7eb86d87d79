/*
 * Migrates a settings string in an older layout into the current AllConfig model. The old string
 * is parsed as XML, its FPSConfig value is read as JSON text and deserialized dynamically, and
 * selected values are copied onto a freshly created default config, so any setting not copied
 * keeps its default. Hotkeys go through TransformHotKeyFromOldConfig and encoder names through
 * Enum.TryParse. Empty input yields null, and any failure during the copy is logged and also
 * yields null.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Mvvm;
using Ixtelin.GameCaster.Common.Configs;
using MelraZo.Common.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Ixtelin.GameCaster.Common.Serializer;
using MelraZo.Interfaces.Gamecaster;
using Ixtelin.GameCaster.Common.Stream;
using System.Windows;
using MelraZo.Common.Logging;
using Ixtelin.GameCaster.Common.Capture;

namespace MelraZo.Services.Gamecaster
{
    public partial class GamecasterServiceModule : BindableBase, IMelraZoModule
    {
        /// <summary>
        /// Returns either a fully migrated AllConfig or null, so callers must handle null for empty
        /// input and for any parse or conversion failure.
        /// </summary>
        private AllConfig TransformConfig(string oldConfigString)
        {
            if (string.IsNullOrEmpty(oldConfigString))
            {
                return null;
            }

            // Stays null until every step has succeeded, so an exception midway never hands back a
            // half-migrated config.
            AllConfig newConfig = null;
            try
            {
                dynamic old = DynamicXml.Parse(oldConfigString);
                // FPSConfig holds JSON text inside the XML, so it is deserialized a second time.
                // Every later member read is dynamic and resolved at runtime, so a missing member
                // or a value that cannot be converted throws and ends the migration.
                dynamic FpsConfig = JsonHelper.JsonDeserialize<dynamic>((string)old.FPSConfig);

                // Starting from defaults means that fields the old layout lacks, and encoder names
                // that fail to parse, keep their default values.
                AllConfig allConfig = AllConfig.CreateDefaultConfig();
                CommonConfig commonConfig = allConfig.CommonConfig;
                commonConfig.AllowGameSwitching = (bool)FpsConfig.CommonConfig.AllowGameSwitching;
                commonConfig.BRBImagePath = (string)FpsConfig.CommonConfig.BRBImagePath;
                // The capture save directory is read from the old CaptureConfig section, not from
                // CommonConfig.
                commonConfig.CaptureFileSaveDirectory = (string)FpsConfig.CaptureConfig.SaveDirectory;
                commonConfig.IsEnableGamecast = (bool)FpsConfig.CommonConfig.IsEnableGamecast;
                commonConfig.IsShowBRB = (bool)FpsConfig.CommonConfig.IsShowBRB;
                commonConfig.IsShowOverlay = (bool)FpsConfig.CommonConfig.IsShowOverlay;
                commonConfig.WaterMarkImagePath = (string)FpsConfig.CommonConfig.WaterMarkImagePath;

                ShortcutKeyConfig shortcutKeyConfig = allConfig.ShortcutKeyConfig;
                shortcutKeyConfig.ClickableOverlayHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ClickableOverlayHotkey);
                shortcutKeyConfig.MuteMicHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.MuteMicHotkey);
                shortcutKeyConfig.MuteSystemAudioHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.MuteSystemAudioHotkey);
                shortcutKeyConfig.PushToTalkHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.PushToTalkHotkey);
                shortcutKeyConfig.ScreenshotHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ScreenshotHotkey);
                shortcutKeyConfig.ShowHideAnnotationHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideAnnotationHotkey);
                shortcutKeyConfig.ShowHideBRBHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideBRBHotkey);
                shortcutKeyConfig.ShowHideFpsHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideFpsHotkey);
                shortcutKeyConfig.ShowHideOverlayHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideOverlayHotkey);
                shortcutKeyConfig.ShowHideTwitchChatHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideTwitchChatHotkey);
                shortcutKeyConfig.ShowHideTwitchCommercialHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey);
                shortcutKeyConfig.ShowHideWebcamHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.ShowHideWebcamHotkey);
                shortcutKeyConfig.StartStopStreamHotkey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.StartStopStreamHotkey);
                shortcutKeyConfig.VideoCaptureHotKey = TransformHotKeyFromOldConfig(FpsConfig.ShortcutKeyConfig.VideoCaptureHotKey);

                ChatColor chatColor = allConfig.StreamingConfig.ChatColor;
                chatColor.TextColor = (string)FpsConfig.StreamingConfig.ChatColor.TextColor;
                chatColor.NameColor = (string)FpsConfig.StreamingConfig.ChatColor.NameColor;
                StreamingConfig streamingConfig = allConfig.StreamingConfig;
                // Delay, quality, resolution and FPS are assigned without explicit casts, so the
                // dynamic value is converted to each property's type at runtime and throws if it
                // cannot be.
                streamingConfig.Delay = FpsConfig.StreamingConfig.Delay;
                Encoder encoder;
                // Parsing is by name. If the stored name is null or matches no Encoder member, the
                // default encoder is kept and the migration does not fail.
                if (Enum.TryParse((string)FpsConfig.StreamingConfig.EncoderName, out encoder))
                {
                    allConfig.StreamingConfig.Encoder = encoder;
                }
                streamingConfig.IsDelay = (bool)FpsConfig.StreamingConfig.IsDelay;
                streamingConfig.SaveCopyToLocal = (bool)FpsConfig.StreamingConfig.SaveCopyToLocal;
                streamingConfig.StreamingQuality = FpsConfig.StreamingConfig.StreamingQuality;
                streamingConfig.UseAutomaticSetting = (bool)FpsConfig.StreamingConfig.UseAutomaticSetting;
                streamingConfig.VideoResolution = FpsConfig.StreamingConfig.VideoResolution;
                streamingConfig.FPS = FpsConfig.StreamingConfig.FPS;

                VideoCaptureConfig videoCaptureConfig = allConfig.VideoCaptureConfig;
                // The same encoder variable is reused here and TryParse overwrites it. On failure,
                // the video capture encoder keeps its default.
                if (Enum.TryParse((string)FpsConfig.CaptureConfig.VideoCaptureConfig.EncoderName, out encoder))
                {
                    allConfig.VideoCaptureConfig.Encoder = encoder;
                }
                videoCaptureConfig.FPS = FpsConfig.CaptureConfig.VideoCaptureConfig.FPS;
                videoCaptureConfig.Quality = FpsConfig.CaptureConfig.VideoCaptureConfig.Quality;
                videoCaptureConfig.UseAutomaticSetting = (bool)FpsConfig.CaptureConfig.VideoCaptureConfig.UseAutomaticSetting;
                videoCaptureConfig.VideoResolution = FpsConfig.CaptureConfig.VideoCaptureConfig.VideoResolution;
                newConfig = allConfig;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and newConfig is still null at this
                // point.
                LogService.Error($"TransformConfig Ex:{ex}");
            }

            return newConfig;
        }
    }
}
