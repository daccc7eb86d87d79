/*
 * Turns app events into records on detect modules fetched from _s3AvroService: a GameCaster
 * configuration snapshot, game library changes, game sessions, navigation, deal links, onboarding
 * steps and the first user profile. Each method asks for its module by interface and returns
 * quietly when the lookup gives null. It then records the event and awaits
 * TrySerializeAvroDataToFileAync so the module writes its data to an Avro file. The methods are
 * async void, so callers cannot await them, and any exception, including one from the write, is
 * logged through LogService and swallowed. The config method is the largest: it converts one
 * AllConfig into seven GameCaster config objects before handing them over.
 */
using MelraZo.Common.Modularity;
using System;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using MelraZo.Common.Logging;
using ScreenshotMode = Ixtelin.GameCaster.Common.Capture.ScreenshotMode;
using System.Collections.Generic;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Modules.DataTracking
{
    public partial class DataTrackingModule : IMelraZoModule
    {
        #region GameCaster: Config

        /// <summary>
        /// Converts one AllConfig into seven GameCaster config records, passes them to the
        /// GameCaster detect module, then requests a single file write. The nine sub-configs are
        /// all checked before anything is built. So a missing one stops the method with only that
        /// name logged, and no setter is called with a partial snapshot. A null allCfg throws at
        /// the first check and is logged by the catch block.
        /// </summary>
        private async void SendGamecasterConfigToS3Avro(AllConfig allCfg)
        {
            try
            {
                // The module lookup comes before any validation, so when no GameCaster detect
                // module is available, a broken config is neither checked nor logged.
                var module = _s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (module == null)
                    return;

                // The checks run in a fixed order and each returns on failure. If both
                // StreamingConfig and WebcamConfig are null, only the StreamingConfig message is
                // logged.
                if (allCfg.CommonConfig == null)
                {
                    LogService.Error("CommonConfig is null.");
                    return;
                }

                if (allCfg.ShortcutKeyConfig == null)
                {
                    LogService.Error("ShortcutKeyConfig is null.");
                    return;
                }

                if (allCfg.StreamingConfig == null)
                {
                    LogService.Error("StreamingConfig is null.");
                    return;
                }

                if (allCfg.ScreenshotConfig == null)
                {
                    LogService.Error("ScreenshotConfig is null.");
                    return;
                }

                if (allCfg.VideoCaptureConfig == null)
                {
                    LogService.Error("VideoCaptureConfig is null.");
                    return;
                }

                if (allCfg.WebcamConfig == null)
                {
                    LogService.Error("WebcamConfig is null.");
                    return;
                }

                if (allCfg.DeviceConfig == null)
                {
                    LogService.Error("DeviceConfig is null.");
                    return;
                }

                if (allCfg.FPSConfig == null)
                {
                    LogService.Error("FPSConfig is null.");
                    return;
                }

                if (allCfg.ConsoleViewerConfig == null)
                {
                    LogService.Error("ConsoleViewerConfig is null.");
                    return;
                }

                // convert
                var cfg = new GameCasterBasicConfig();
                // Every output object is new on each call, so a field that is not assigned below
                // keeps its type's default rather than a value from an earlier snapshot.
                var cfgStream = new GameCasterStreamConfig();
                var cfgCapture = new GameCasterCaptureConfig();
                var cfgDevices = new GameCasterDevicesConfig();
                var cfgFPS = new GameCasterFPSConfig();
                var cfgShortcutKeys = new GameCasterShortcutKeyConfig();
                var cfgSimba = new GameCasterSimbaConfig();

                #region basic config

                cfg.IsEnableGamecaster = allCfg.CommonConfig.IsEnableGamecast;
                cfg.IsShowOverlayByDefault = allCfg.CommonConfig.IsShowOverlay;
                // The flag is inverted. OnlyCaptureGame true means the overlay is left out of
                // streams and captures, so IsIncludeOverlayInStreamsAndCaptures becomes false.
                cfg.IsIncludeOverlayInStreamsAndCaptures = !allCfg.CommonConfig.OnlyCaptureGame;
                // The same ShowHideOverlayHotkey text is also written into the shortcut record
                // further down, so both records carry it.
                cfg.ShowHideOverlayShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideOverlayHotkey);
                cfg.IsAllowGameSwitching = allCfg.CommonConfig.AllowGameSwitching;
                // IsShowWatermark feeds two records: directly here as the personalised logo flag,
                // and inverted as IsRemoveWatermark in the stream record.
                cfg.IsShowPersonalisedLogo = allCfg.CommonConfig.IsShowWatermark;
                cfg.IsShowBRBScreen = allCfg.CommonConfig.IsShowBRB;

                #endregion basic config

                #region stream config

                cfgStream.StartStopStreamingShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.StartStopStreamHotkey);
                cfgStream.IsSaveCopyToPC = allCfg.StreamingConfig.SaveCopyToLocal;
                cfgStream.IsAutomaticStreamSetting = allCfg.StreamingConfig.UseAutomaticSetting;
                // Resolution and encoder are recorded as the text of their ToString results, so
                // the recorded values follow the enum member names.
                cfgStream.StreamingVideoResolution = allCfg.StreamingConfig.VideoResolution.ToString();
                cfgStream.StreamingVideoFPS = allCfg.StreamingConfig.FPS;
                cfgStream.StreamingCodec = allCfg.StreamingConfig.Encoder.ToString();
                cfgStream.IsStreamDelay = allCfg.StreamingConfig.IsDelay;
                cfgStream.StreamDelaySeconds = allCfg.StreamingConfig.Delay;

                // ChatColor may be null, and then ChatWindowColors keeps its default. Otherwise
                // TextColor is used, and NameColor is used only when TextColor is null.
                if (allCfg.StreamingConfig.ChatColor != null)
                    cfgStream.ChatWindowColors = allCfg.StreamingConfig.ChatColor.TextColor ?? allCfg.StreamingConfig.ChatColor.NameColor;

                // The opposite of IsShowPersonalisedLogo: a shown watermark gives
                // IsRemoveWatermark false, and a hidden one gives true.
                cfgStream.IsRemoveWatermark = !allCfg.CommonConfig.IsShowWatermark;

                #endregion stream config

                #region capture config

                // Screenshot and video hotkeys are read again for the shortcut record, so they
                // appear in both the capture and the shortcut data.
                cfgCapture.ScreenshotShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ScreenshotHotkey);
                cfgCapture.StartStopVideoRecordingShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.VideoCaptureHotKey);
                cfgCapture.SaveLocation = allCfg.CommonConfig.CaptureFileSaveDirectory;
                // The image type is recorded as text, like the resolution and codec values.
                cfgCapture.ScreenshotPictureType = allCfg.ScreenshotConfig.ImageType.ToString();

                // Only FullScreen and Windowed have a mapping. Any other Mode leaves
                // ScreenshotCaptureMode at the default of the new GameCasterCaptureConfig.
                switch (allCfg.ScreenshotConfig.Mode)
                {
                    case ScreenshotMode.FullScreen:
                        cfgCapture.ScreenshotCaptureMode = ScreenshotCaptureModes.FullScreen;
                        break;

                    case ScreenshotMode.Windowed:
                        cfgCapture.ScreenshotCaptureMode = ScreenshotCaptureModes.Windowed;
                        break;
                }

                // Video capture settings come from VideoCaptureConfig, separately from the
                // streaming ones above, so the two can differ in FPS, resolution and encoder.
                cfgCapture.IsAutomaticVideoCaptureSetting = allCfg.VideoCaptureConfig.UseAutomaticSetting;
                cfgCapture.VideoFPS = allCfg.VideoCaptureConfig.FPS;
                cfgCapture.VideoResolution = allCfg.VideoCaptureConfig.VideoResolution.ToString();

                // The capture Quality maps by name onto VideoQualities. Any other Quality value
                // leaves VideoQuality at the default of the new GameCasterCaptureConfig.
                switch (allCfg.VideoCaptureConfig.Quality)
                {
                    case Quality.VeryHigh:
                        cfgCapture.VideoQuality = VideoQualities.VeryHigh;
                        break;

                    case Quality.Standard:
                        cfgCapture.VideoQuality = VideoQualities.Standard;
                        break;

                    case Quality.High:
                        cfgCapture.VideoQuality = VideoQualities.High;
                        break;

                    case Quality.UltraHigh:
                        cfgCapture.VideoQuality = VideoQualities.UltraHigh;
                        break;
                }

                cfgCapture.VideoCodec = allCfg.VideoCaptureConfig.Encoder.ToString();

                #endregion capture config

                #region devices config

                // Only the webcam switch comes from WebcamConfig. Microphone and speaker recording
                // flags are taken from CommonConfig.
                cfgDevices.IsEnableWebcam = allCfg.WebcamConfig.IsEnable;
                cfgDevices.IsEnableMicrophoneSound = allCfg.CommonConfig.RecordMic;
                cfgDevices.IsEnableSpeakerAudio = allCfg.CommonConfig.RecordAudio;
                // SelectedWebcam may be null when no webcam is selected, in which case
                // WebcamSource is left at the default of the new GameCasterDevicesConfig.
                if (allCfg.WebcamConfig.SelectedWebcam != null)
                    cfgDevices.WebcamSource = allCfg.WebcamConfig.SelectedWebcam.Value;
                // The chroma key colour is recorded as text whether or not chroma key is enabled.
                cfgDevices.WebcamChromaKey = allCfg.WebcamConfig.ChromakeyPrimaryColor.ToString();

                // RealSense is checked first and wins. With both IsRealsenseEnable and
                // IsChromakeyEnable true, the mode is IntelRealSenseDynamicBackgroundRemoval.
                // ChromaKey is chosen only when RealSense is off, and Original only when both are
                // off.
                if (allCfg.WebcamConfig.IsRealsenseEnable)
                {
                    cfgDevices.WebcamBackgroundMode = WebcamBackgroundModes.IntelRealSenseDynamicBackgroundRemoval;
                }
                else if (allCfg.WebcamConfig.IsChromakeyEnable)
                {
                    cfgDevices.WebcamBackgroundMode = WebcamBackgroundModes.ChromaKey;
                }
                else
                {
                    cfgDevices.WebcamBackgroundMode = WebcamBackgroundModes.Original;
                }

                // Selected device ids are stored in the name fields unchanged.
                cfgDevices.AudioDeviceName = allCfg.DeviceConfig.SelectedSpeakerId;
                cfgDevices.MicophoneDeviceName = allCfg.DeviceConfig.SelectedMicrophoneId;
                // Mute and push-to-talk hotkeys appear here and again in the shortcut record.
                cfgDevices.MuteUnmuteMicrophoneShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.MuteMicHotkey);
                cfgDevices.PushToTalkShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.PushToTalkHotkey);

                #endregion devices config

                #region fps config

                // The FPS record holds only the overlay flag and its hotkey; the same hotkey is
                // repeated in the shortcut record.
                cfgFPS.IsShowFPSOverlay = allCfg.FPSConfig.IsShowFPS;
                cfgFPS.ShowHideFPSShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideFpsHotkey);

                #endregion fps config

                #region shortcut config

                // The shortcut record gathers every hotkey in one place, including ones already
                // written to other records. Each is converted by its own GetHotkeyText call.
                cfgShortcutKeys.ShowHideOverlayInGameShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideOverlayHotkey);
                cfgShortcutKeys.ClickableNonClickableOverlayShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ClickableOverlayHotkey);
                cfgShortcutKeys.TakeScreenshotShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ScreenshotHotkey);
                cfgShortcutKeys.StartStopVideoRecordingShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.VideoCaptureHotKey);
                cfgShortcutKeys.MuteUnmuteSpeakerAudioShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.MuteSystemAudioHotkey);
                cfgShortcutKeys.ShowHideAnnotationsShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideAnnotationHotkey);
                cfgShortcutKeys.PushToTalkShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.PushToTalkHotkey);
                cfgShortcutKeys.MuteUnmuteMicrophoneShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.MuteMicHotkey);
                cfgShortcutKeys.StartStopStreamingShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.StartStopStreamHotkey);
                cfgShortcutKeys.ShowHideWebcamShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideWebcamHotkey);
                cfgShortcutKeys.ShowHideBRBScreenShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideBRBHotkey);
                // Here the record's field names differ from the source names: the Twitch chat
                // hotkey fills ShowHideChat, and the Twitch commercial hotkey fills
                // PlayTwitchCommercial.
                cfgShortcutKeys.ShowHideChatShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideTwitchChatHotkey);
                cfgShortcutKeys.PlayTwitchCommercialShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey);
                cfgShortcutKeys.ShowHideFPSShortcutKey = GetHotkeyText(allCfg.ShortcutKeyConfig.ShowHideFpsHotkey);

                #endregion shortcut config

                #region simba config

                // The Simba record is built from ConsoleViewerConfig.
                cfgSimba.IsSendAudioToStreamOnly = allCfg.ConsoleViewerConfig.SendAudioToStreamOnly;
                cfgSimba.IsKeepAspectRatio = allCfg.ConsoleViewerConfig.KeepAspectRatio;

                #endregion simba config

                // update
                module.SetBasicConfig(cfg);
                // All seven setters run with no await between them, and the write comes only after
                // the last one. The file therefore receives the whole snapshot from this call.
                module.SetStreamConfig(cfgStream);
                module.SetCaptureConfig(cfgCapture);
                module.SetDevicesConfig(cfgDevices);
                module.SetFPSConfig(cfgFPS);
                module.SetShortcutKeyConfig(cfgShortcutKeys);
                module.SetSimbaConfig(cfgSimba);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                // Failures from the mapping, the setters or the awaited write all end here and are
                // logged as full exception text. Because the method is async void, nothing reaches
                // the caller.
                LogService.Error(e.ToString());
            }
        }

        #endregion GameCaster: Config


        #region Games

        /// <summary>
        /// Records one finished game session, with its start and exit times and how the game was
        /// launched, on the game detect module, then requests a write.
        /// </summary>
        private async void SendExitGameToS3Avro(
            string gameName,
            string gameEntryID,
            DateTime start,
            DateTime exit,
            TriggerSources? triggerSource)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                GameLaunchingMechanisms launchMechanism;
                // A trigger source with no value is treated as a launch from outside the app. A
                // value that is neither Systray, MiniWindow nor ApplicationBar falls to the default
                // and counts as a launch from the software.
                if (triggerSource.HasValue)
                {
                    switch (triggerSource.Value)
                    {
                        case TriggerSources.Systray:
                        case TriggerSources.MiniWindow:
                            launchMechanism = GameLaunchingMechanisms.SystrayMiniWindow;
                            break;

                        case TriggerSources.ApplicationBar:
                        default:
                            launchMechanism = GameLaunchingMechanisms.Software;
                            break;
                    }
                }
                else
                {
                    launchMechanism = GameLaunchingMechanisms.Externally;
                }

                // ToUniversalTime treats Local and Unspecified times as local and leaves Utc times
                // as they are. For example, an Unspecified 12:00 on a UTC+2 machine is recorded as
                // 10:00 UTC.
                module.LaunchGame(gameName, gameEntryID, start.ToUniversalTime(), exit.ToUniversalTime(), launchMechanism);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records a game the user added manually, passing the Game object unchanged to
        /// AddManually.
        /// </summary>
        private async void SendGameAddedToS3Avro(Game game)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                module.AddManually(game);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records a failed manual add, with the caller's description passed through unchanged.
        /// </summary>
        private async void SendGameAddedFailedToS3Avro(Game game, string description)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                module.AddManuallyFailed(game, description);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records a deleted game together with its cover type, read from game.Cover.
        /// </summary>
        private async void SendGameDeletedToS3Avro(Game game)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                // game.Cover is read without a null check, so a null cover ends in the catch block
                // and nothing is recorded.
                module.Delete(game, game.Cover.CoverType);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                MelraZo.Common.Logging.LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// The game's current IsFavorited value picks the call: true records an add to favourites,
        /// false records a removal.
        /// </summary>
        private async void SendGameFavouriteChangedToS3Avro(Game game)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                if (game.IsFavorited)
                    module.AddToFavourite(game);
                else
                    module.RemoveFromFavourite(game);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records an edited game by passing it to Change, then requests a write.
        /// </summary>
        private async void SendGameEditToS3Avro(Game game)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                module.Change(game);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// This method is used to send game library to S3.
        /// </summary>
        private async void SendAllGamesToS3Avro(IEnumerable<Game> games)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IGameDetectModule>();
                if (module == null)
                    return;

                // Init is called once per game, in the order of the sequence, and one write
                // follows for the whole library. An empty sequence makes no Init calls but still
                // requests the write. A null sequence throws and is logged.
                foreach (var game in games)
                    module.Init(game);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        #endregion Games

        #region Navigation

        /// <summary>
        /// Both page names are passed unchanged to PageChanged on the navigation bar detect module.
        /// </summary>
        private async void SendNavigationChangedToS3Avro(string firstName, string secondName)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<INavigationBarDetectModule>();
                if (module == null)
                    return;

                module.PageChanged(firstName, secondName);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// The third NavigateToBuyPage argument is always string.Empty here; only the game name and
        /// platform come from the caller.
        /// </summary>
        private async void SendOpenDealsGameSourceToS3Avro(string gameName, string platform)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IDealsDetectModule>();
                if (module == null)
                    return;

                module.NavigateToBuyPage(gameName, platform, string.Empty);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        #endregion Navigation

        #region Onboarding

        /// <summary>
        /// Records that the onboarding introduction was closed. No argument is passed; the call
        /// itself is the event.
        /// </summary>
        private async void SendOnboardingIntroductionClosedToS3Avro()
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IOnboardingDetectModule>();
                if (module == null)
                    return;

                module.IntroductionClosed();

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records that an onboarding feature was opened, with featureName passed unchanged.
        /// </summary>
        private async void SendOnboardingFeatureOpenedToS3Avro(string featureName)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IOnboardingDetectModule>();
                if (module == null)
                    return;

                module.FeatureOpened(featureName);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records that the user went through an onboarding feature, with featureName passed
        /// unchanged.
        /// </summary>
        private async void SendOnboardingFeatureBeenGoThroughToS3Avro(string featureName)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IOnboardingDetectModule>();
                if (module == null)
                    return;

                module.FeatureBeenGoThrough(featureName);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        /// <summary>
        /// Records that an onboarding feature was skipped, with featureName passed unchanged.
        /// </summary>
        private async void SendOnboardingFeatureSkippedToS3Avro(string featureName)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IOnboardingDetectModule>();
                if (module == null)
                    return;

                module.FeatureSkipped(featureName);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        #endregion Onboarding

        #region Profile

        /// <summary>
        /// Passes the user profile to Init on the profile detect module, then requests a write. A
        /// failure in either step is logged by the catch block.
        /// </summary>
        private async void SendFirstUserProfileToS3Avro(MelraZo.Interfaces.Account.Model.UserProfile userProfile)
        {
            try
            {
                var module = _s3AvroService.GetDetectModule<IProfileDetectModule>();
                if (module == null)
                    return;

                module.Init(userProfile);

                // try write to file
                await module.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        #endregion Profile
    }
}
