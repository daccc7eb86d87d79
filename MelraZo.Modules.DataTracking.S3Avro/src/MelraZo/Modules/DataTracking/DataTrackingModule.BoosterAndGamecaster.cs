/*
 * Translates application events into calls on detect modules fetched by interface type from the
 * shared _s3AvroService. The events cover general and boost settings, boost and restore actions,
 * defrag, diagnose, tweak operations, game capture, recording, streaming, social sharing and Simba
 * plug changes. Every Send method runs the same sequence: look up the module, return quietly when
 * none is returned, record the event, then await TrySerializeAvroDataToFileAync. The methods are
 * async void, so callers cannot await them or see failures; exceptions raised inside each try
 * block go to LogService instead. GetHotkeyText separately turns a stored hotkey string into
 * readable "modifiers + key" text.
 */
namespace MelraZo.Modules.DataTracking
{
    using System;
    using System.Windows;

    using Common.Common;
    using Common.Logging;
    using Common.Modularity;


    using S3Avro;
    using S3Avro.Interfaces;
    using S3Avro.Models;

    using Ixtelin.Common.Hotkey;



    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.MefExtensions.Modularity;

    using Interfaces.Games.Events;

    using Interfaces.Account.Event;
    using Interfaces.Booster.Event;
    using Interfaces.Booster.Model;

    using Interfaces.Deals.Events;

    using Interfaces.Gamecaster.Modes;
    using Interfaces.Gamecaster;

    /// <summary>
    /// data tracking module
    /// </summary>
    public partial class DataTrackingModule : IMelraZoModule
    {
        #region private methods

        /// <summary>
        /// Records a change of general settings by handing the whole AppConfig to the basic-data
        /// module's Change, then serializing; when the service returns no module the call does
        /// nothing.
        /// </summary>
        private async void SendSettingsGeneralChangeToS3Avro(AppConfig appconfig)
        {
            try
            {
                // The module is looked up on every call rather than kept in a field; the same
                // lookup-then-null-check pattern repeats in each Send method below.
                var serviceModule = this._s3AvroService.GetDetectModule<IBasicDataDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.Change(appconfig);
                // The await sits inside the try, so a fault from serialization is caught and
                // logged here; an exception escaping an async void method would otherwise be
                // rethrown on the caller's synchronization context.
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                // Logging is the only failure handling: the event is dropped and nothing is
                // retried.
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Starts a boost record for the event's game, translating the trigger source into a
        /// BoostTypes value before calling BeginBoost.
        /// </summary>
        private async void SendBoostStartToS3Avro(BoostStartData e)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IBoostDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                // ManuallyViaMainUI is the fallback for any trigger the switch does not list;
                // Hotkey becomes ManuallyViaKeyboardShortcut, SystemTray becomes
                // ManuallyViaSystray, and a MainUI trigger is recorded as AutoViaMainUI, not as
                // the fallback.
                BoostTypes boostType = BoostTypes.ManuallyViaMainUI;
                switch (e.Trigger)
                {
                    case BoostActionTriggerSources.Hotkey:
                        boostType = BoostTypes.ManuallyViaKeyboardShortcut;
                        break;

                    case BoostActionTriggerSources.MainUI:
                        boostType = BoostTypes.AutoViaMainUI;
                        break;

                    case BoostActionTriggerSources.SystemTray:
                        boostType = BoostTypes.ManuallyViaSystray;
                        break;
                }

                // A null GameName is sent as an empty string; the entry ID is formatted with the
                // "D" specifier and passed as text.
                serviceModule.BeginBoost(e.GameName ?? string.Empty, e.GameEntryID.ToString("D"), boostType);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the outcome of a finished boost, passing the released item count and released
        /// RAM figure straight through without conversion.
        /// </summary>
        private async void SendBoostCompletedToS3Avro(BoostCompletedData e)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IBoostDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.RecordBoost(e.ReleaseItemsCount, e.ReleaseRam);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a restore action; triggers map onto RestoreTypes the same way boost triggers map
        /// onto BoostTypes, with MainUI recorded as Auto.
        /// </summary>
        private async void SendRestoreStartToS3Avro(BoostActionTriggerSources e)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IBoostDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                var trigger = e;
                // Fallback for triggers not listed in the switch.
                RestoreTypes restoreType = RestoreTypes.ManuallyViaMainUI;
                switch (trigger)
                {
                    case BoostActionTriggerSources.Hotkey:
                        restoreType = RestoreTypes.ManuallyViaKeyboardShortcut;
                        break;

                    case BoostActionTriggerSources.MainUI:
                        restoreType = RestoreTypes.Auto;
                        break;

                    case BoostActionTriggerSources.SystemTray:
                        restoreType = RestoreTypes.ManuallyViaSystray;
                        break;
                }

                // A bare trigger carries no game name or identifier, so both are sent as empty
                // strings.
                serviceModule.Restore(String.Empty, String.Empty, restoreType);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the initial boost configuration through InitBoostSetting;
        /// SendBoostSettingsChangeToS3Avro passes the same arguments to ChangeBoostSetting, so the
        /// two argument lists must be changed together.
        /// </summary>
        private async void SendFirstBoostSettingsToS3Avro(BoostConfig boostConfig)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IBoostDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                // The fifth argument is the negation of IsRecommended, so a recommended config
                // records false; the three trailing lists are new and empty on each call, and
                // hotkeys go through as their stored strings, not via GetHotkeyText.
                serviceModule.InitBoostSetting(boostConfig.IsAutoBoost, boostConfig.StartBoostHotkey, boostConfig.StartResoteHotkey, boostConfig.ExitVisualDesktopHotkey, !boostConfig.IsRecommended, new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<string>());
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        private async void SendBoostSettingsChangeToS3Avro(BoostConfig boostConfig)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IBoostDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                // Same argument list as the initial report, including the inverted IsRecommended
                // and the three empty lists.
                serviceModule.ChangeBoostSetting(boostConfig.IsAutoBoost, boostConfig.StartBoostHotkey, boostConfig.StartResoteHotkey, boostConfig.ExitVisualDesktopHotkey, !boostConfig.IsRecommended, new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<string>(), new System.Collections.Generic.List<string>());
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records that a defrag was started; no details of the run are passed to the module.
        /// </summary>
        private async void SendDefragStartToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IDefragDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.PerformDefrag();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records that a custom folder was added for defrag; the folder itself is not passed to
        /// the module.
        /// </summary>
        private async void SendDefragAddItemToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IDefragDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.AddCustomFolder();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records that a diagnose run was started.
        /// </summary>
        private async void SendDiagnoseStartToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IDiagnoseDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.PerformDiagnose();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a tweak optimization, passing whether the custom set was used.
        /// </summary>
        private async void SendTweakStartToS3Avro(bool isCustom)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<ITweaksDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.Optimize(isCustom);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a tweak export; import and the two revert methods below follow the same pattern,
        /// each with its own module call.
        /// </summary>
        private async void SendTweakExportToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<ITweaksDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.ExportTweaks();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        private async void SendTweakImportToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<ITweaksDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.ImportTweaks();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a revert of tweaks to the Ixtelin defaults.
        /// </summary>
        private async void SendTweakRevertToIxtelinDefaultToS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<ITweaksDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.RevertToIxtelinDefault();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a revert of tweaks to the Windows defaults.
        /// </summary>
        private async void SendTweakRevertToWindowsDefaultS3Avro()
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<ITweaksDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.RevertToWindowsDefault();
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a captured image for the event's game; the second argument is always an empty
        /// string here.
        /// </summary>
        private async void SendImageCapturedToS3Avro(GamecasterOperationInfo e)
        {
            // The null fallback is computed before the module call, so CaptureImage receives a
            // non-null name.
            var gameName = e.GameName ?? string.Empty;
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.CaptureImage(gameName, String.Empty);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the start of a recording with the game and video card names.
        /// </summary>
        private async void SendRecordStartedToS3Avro(GamecasterOperationInfo e)
        {
            var gameName = e.GameName ?? string.Empty;
            // A null video card name is sent as an empty string, like the game name.
            var videoCard = e.VideoCardName ?? string.Empty;
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.StartRecording(gameName, string.Empty, videoCard);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the end of a recording; unlike the start event, no video card name is sent.
        /// </summary>
        private async void SendRecordStoppedToS3Avro(GamecasterOperationInfo e)
        {
            var gameName = e.GameName ?? string.Empty;
            
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.StopRecording(gameName, string.Empty);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the start of a stream, adding the parsed platform, the video card name and the
        /// IsWinonaExist flag.
        /// </summary>
        private async void SendStreamStartedToS3Avro(GamecasterOperationInfo e)
        {
            var gameName = e.GameName ?? string.Empty;
            var videoCard = e.VideoCardName ?? string.Empty;

            Ixtelin.GameCaster.Common.Stream.StreamingPlatform platform;
            // The text is parsed case-sensitively against StreamingPlatform names; null or empty
            // text and unmatched names fall back to Unknown, e.g. a name differing only in letter
            // case fails; a numeric string parses even when it names no defined member.
            if (!Enum.TryParse(e.StreamPlatform ?? string.Empty, out platform))
            {
                platform = Ixtelin.GameCaster.Common.Stream.StreamingPlatform.Unknown;
            }
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.StartStreaming(gameName, string.Empty, platform, videoCard, e.IsWinonaExist);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the end of a stream for the event's game, with an empty second argument.
        /// </summary>
        private async void SendStreamStoppedToS3Avro(GamecasterOperationInfo e)
        {
            var gameName = e.GameName ?? string.Empty;
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                serviceModule.StopStreaming(gameName, String.Empty);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a share of captured content to a social network.
        /// </summary>
        private async void SendShareToS3Avro(ShareOnSocialOperationInfo e)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IShareDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                // Content counts as a screenshot unless the event flags it as video.
                var contentType = SharingContentTypes.Screenshot;
                if (e.IsVideo)
                {
                    contentType = SharingContentTypes.Video;
                }

                SharingSocialNetworks platform;
                // Platform text that does not parse as a SharingSocialNetworks name, null
                // included, is recorded as Facebook rather than rejected.
                if (!Enum.TryParse(e.Platform ?? string.Empty, out platform))
                {
                    platform = SharingSocialNetworks.Facebook;
                }

                // The service type passed to Sharing is always an empty string.
                string serviceType = string.Empty;

                serviceModule.Sharing(contentType, platform, e.GameName ?? string.Empty, serviceType);
                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records a Simba plug event from the bool flag reported by the caller.
        /// </summary>
        private async void SendSimbaStateChangeToS3Avro(bool isPlugged)
        {
            try
            {
                var serviceModule = this._s3AvroService.GetDetectModule<IGameCasterDetectModule>();
                if (serviceModule == null)
                {
                    return;
                }

                // true maps to PlugIn and false to PlugOut; there is no third state.
                if (isPlugged)
                {
                    serviceModule.RecordSimbaPlugEvent(SimbaPlugEventActionTypes.PlugIn);
                }
                else
                {
                    serviceModule.RecordSimbaPlugEvent(SimbaPlugEventActionTypes.PlugOut);
                }

                await serviceModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Builds display text for a stored hotkey string from the modifier and key that
        /// HotkeyService.TransferToHotkey parses out of it.
        /// </summary>
        private string GetHotkeyText(string hotkeyString)
        {
            // Item1 holds the ModifierKeys and Item2 the Key of the parsed hotkey.
            var hotkeyInfo = HotkeyService.TransferToHotkey(hotkeyString);
            System.Text.StringBuilder hotkeyStr = new System.Text.StringBuilder();
            // ModifierKeys is a flags enum, so several modifiers print as a comma-separated list,
            // e.g. Control|Shift appends "Control, Shift".
            if (hotkeyInfo.Item1 != System.Windows.Input.ModifierKeys.None)
            {
                hotkeyStr.Append(hotkeyInfo.Item1.ToString());
            }

            if (hotkeyInfo.Item2 != System.Windows.Input.Key.None)
            {
                // The separator is added only when a modifier was written, so a key alone yields
                // just its name, e.g. "F5".
                if (hotkeyStr.Length > 0)
                {
                    hotkeyStr.Append(" + ");
                }

                hotkeyStr.Append(hotkeyInfo.Item2.ToString());
            }

            // Example: Control|Shift with F5 gives "Control, Shift + F5"; a modifier without a key
            // gives "Control"; with neither, the result is an empty string.
            return hotkeyStr.ToString();
        }

        #endregion private methods
    }
}
