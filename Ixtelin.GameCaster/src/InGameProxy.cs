/*
 * Keeps the in-game side and the saved settings in step with the configuration objects. Start
 * attaches a PropertyChanged handler to the aggregate config and to each sub-config. Some changes
 * take effect at once through FPSService (speaker, microphone, webcam, BRB image). Each handler
 * then passes delayExecuter a send-and-save step that posts the matching config with
 * FPSManagerWrapper.NotifyInGameAsync and saves it. IputData goes the other way: it copies a
 * config received in a ConfigCarrier onto the live objects, with delayExecuter.IsWait set for the
 * duration. Start must run before any change is reported, and Stop detaches the handlers.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Native;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster
{
    /// <summary>
    /// just we can control ingame 
    /// </summary>
    public class InGameProxy : SingletonBase<InGameProxy>
    {


        /// <summary>
        /// 枚舉Config 修改物件進行監聽 有改動就發送訊息給InGame
        /// </summary>
        public void Start()
        {
            // Stop runs first because removing a handler that is not attached does nothing, so
            // calling Start twice still leaves one subscription per event rather than two.
            Stop();
            FPSConfigManager.AllConfig.PropertyChanged += AllConfig_PropertyChanged;

            // Handlers attach to the sub-config instances that exist at this call; an instance
            // assigned to AllConfig later gets no handler until Start runs again.
            FPSConfigManager.AllConfig.ScreenshotConfig.PropertyChanged += ScreenshotConfig_PropertyChanged;
            FPSConfigManager.AllConfig.VideoCaptureConfig.PropertyChanged += VideoCaptureConfig_PropertyChanged;

            FPSConfigManager.AllConfig.CommonConfig.PropertyChanged += CommonConfig_PropertyChanged;
            FPSConfigManager.AllConfig.FPSConfig.PropertyChanged += FPSConfig_PropertyChanged;
            FPSConfigManager.AllConfig.ShortcutKeyConfig.PropertyChanged += ShortcutKeyConfig_PropertyChanged;
            FPSConfigManager.AllConfig.StreamingConfig.PropertyChanged += StreamingConfig_PropertyChanged;
            FPSConfigManager.AllConfig.WebcamConfig.PropertyChanged += WebcamConfig_PropertyChanged;
            FPSConfigManager.AllConfig.DeviceConfig.PropertyChanged += DeviceConfig_PropertyChanged;
        }


        /// <summary>
        /// Every deferred send-and-save below goes through this one executer, each with its own key
        /// string; IputData toggles its IsWait around incoming copies.
        /// </summary>
        DelayExecuter delayExecuter = new DelayExecuter();

        /// <summary>
        /// 用來打開關閉SendShorttcutConfig設定
        /// </summary>
        public bool WatchShortcutConfig { get; set; } = true;
        #region 各種Config 屬性修改應該要生效要動的地方

        /// <summary>
        /// The handlers are async void, so the setter that raised PropertyChanged does not wait for
        /// the send or the save to finish.
        /// </summary>
        private async void VideoCaptureConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            await delayExecuter.Execute(async () =>
             {

                 await this.SendVideoCaptureConfigAsync();

                 await FPSService.Instance.SaveConfig(sender);
             }
            , "VideoCaptureConfig");


        }

        private async void ScreenshotConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


            await delayExecuter.Execute(async () =>
            {

                await this.SendScreenshotConfigAsync();

                await FPSService.Instance.SaveConfig(sender);
            }
            , "ScreenshotConfig");
        }

        private async void DeviceConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Speaker and microphone changes are applied at once, outside delayExecuter. Only the
            // save below goes through it. A choice copied in from the client (IputData) sets the
            // index through its Id, so only the Id's change is raised then.
            if (e.PropertyName == "SelectedSpeakerIndex" || e.PropertyName == "SelectedSpeakerId")
            {
                var config = sender as DeviceConfig;
                if (config.IsNoneSpeaker(config.SelectedSpeakerIndex))
                {
                    FPSConfigManager.AllConfig.CommonConfig.RecordAudio = false;
                }
                // Runs on every speaker change, not only when no speaker is chosen, and is
                // awaited, so the save queued below comes after the speaker has been applied.
                await FPSService.Instance.ApplySpeakerAsync();


            }

            if (e.PropertyName == "SelectedMicrophoneIndex" || e.PropertyName == "SelectedMicrophoneId")
            {
                var config = sender as DeviceConfig;
                if (config.IsNoneMic(config.SelectedMicrophoneIndex))
                {
                    FPSConfigManager.AllConfig.CommonConfig.RecordMic = false;
                }
                await FPSService.Instance.ApplyMicrophoneAsync();

            }

            // Reached for every DeviceConfig property, including the two device pairs above, once
            // their apply has finished.
            await delayExecuter.Execute(async () =>
            {

                await FPSService.Instance.SaveConfig(sender);
            }
            , "DeviceConfig");

        }

        private async void WebcamConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {




            // These four properties change the webcam's processing and are applied at once,
            // outside the executer; other webcam properties only go through the send-and-save
            // below.
            if (e.PropertyName == "ChromakeyPrimaryColor" ||
                e.PropertyName == "ChromaThreshold" ||
                e.PropertyName == "IsChromakeyEnable" ||
                e.PropertyName == "IsRealsenseEnable")
            {
                await FPSService.Instance.ApplyWebcamAsync();
            }
            if (e.PropertyName == "SelectedWebcamIndex")
            {
                var config = sender as WebcamConfig;
                // Index 0 is treated as no camera, so the webcam is closed locally first and then
                // in game.
                if (config.SelectedWebcamIndex == 0)
                {// 如果沒有鏡頭了 需要關閉
                    await FPSService.Instance.CloseWebcamAsync();
                    await XSplitGameCasterEx.Instance.CloseWebcamInGame();
                }

            }


            await delayExecuter.Execute(async () =>
         {

             await this.SendWebcamConfigAsync();

             await FPSService.Instance.SaveConfig(sender);
         }
            , "WebcamConfig");




        }

        private async void StreamingConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            await delayExecuter.Execute(async () =>
            {

                await this.SendStreamingConfigAsync();

                await FPSService.Instance.SaveConfig(sender);
            }
    , "StreamingConfig");

        }

        private async void ShortcutKeyConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With WatchShortcutConfig false, the change is neither applied, sent nor saved by
            // this handler; ApplyShortcutConfig can still be called directly.
            if (!WatchShortcutConfig) return;

            await delayExecuter.Execute(async () =>
            {
                await ApplyShortcutConfig(sender as ShortcutKeyConfig);

            }
,"ShortcutKeyConfig");



        }
        /// <summary>
        /// Order matters: hotkeys are registered first (ApplyHotkey on a thread-pool thread via
        /// Task.Run), then the config is sent in game, then it is saved.
        /// </summary>
        public async Task ApplyShortcutConfig(ShortcutKeyConfig sender)
        {
            await Task.Run(FPSService.Instance.ApplyHotkey);
            await this.SendShortcutKeyConfigAsync();

            await FPSService.Instance.SaveConfig(sender);

        }
        private async void FPSConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await delayExecuter.Execute(async () =>
            {
                await this.SendFPSConfigAsync();

                await FPSService.Instance.SaveConfig(sender);
            }
            , "FPSConfig");

        }

        private async void CommonConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // RecordAudio and RecordMic reapply the speaker or microphone at once, as the
            // DeviceConfig handler does, and BRBImagePath reapplies the BRB image before the
            // send-and-save is queued.
            if (e.PropertyName == "RecordAudio")
            {

                await FPSService.Instance.ApplySpeakerAsync();

            }
            if (e.PropertyName == "RecordMic")
            {
                await FPSService.Instance.ApplyMicrophoneAsync();
            }

            if (e.PropertyName == "BRBImagePath")
            {
                await FPSService.Instance.ApplyBRBAsync();
            }
            // Keyed by the literal string "sender", whereas the other handlers pass the name of
            // their config.
            await delayExecuter.Execute(async () =>
            {

                await this.SendCommonConfigChanged();

                await FPSService.Instance.SaveConfig(sender);
            }
  , "sender");
        }

        /// <summary>
        /// A change on AllConfig itself resends every sub-config through SendAllConfigToIngame,
        /// then saves AllConfig.
        /// </summary>
        private async void AllConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            await delayExecuter.Execute(async () =>
            {
                await this.SendAllConfigToIngame();

                await FPSService.Instance.SaveConfig(sender);

            }
            , "AllConfig");



        }
        #endregion
        #region  送出個config 給ingame
        /// <summary>
        /// Each Send method posts one config under a fixed message name and returns the task from
        /// NotifyInGameAsync without awaiting it, so the caller decides when to wait.
        /// </summary>
        internal Task SendStreamingConfigAsync()
        {
            var config = FPSConfigManager.AllConfig.StreamingConfig;

            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseStreamConfig", config);
            return r;
        }
        internal Task SendScreenshotConfigAsync()
        {
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseScreenshotConfig", FPSConfigManager.AllConfig.ScreenshotConfig);
            return r;
        }

        internal Task SendWebcamConfigAsync(List<Webcam> webcams = null)
        {
            var config = FPSConfigManager.AllConfig.WebcamConfig;
            // 因為是用拔插的 有可能突然拔除數量不足
            if (config.Webcams.Count <= config.SelectedWebcamIndex)
            {
                config.SelectedWebcamIndex = config.Webcams.Count - 1;
            }
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseWebcamConfig", config);
            return r;
        }

        internal Task SendShortcutKeyConfigAsync()
        {
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseShortcutKeyConfig", FPSConfigManager.AllConfig.ShortcutKeyConfig);
            return r;
        }
        internal Task SendVideoCaptureConfigAsync()
        {
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseVideoCaptureConfig", FPSConfigManager.AllConfig.VideoCaptureConfig);
            return r;
        }
        internal Task SendCommonConfigChanged()
        {
            var config = FPSConfigManager.AllConfig;
            // Copies the selected device objects into CommonConfig so they are sent with the
            // common settings; an index outside either list throws here, and nothing is sent.
            config.CommonConfig.SelectedMicrophone = config.DeviceConfig.Microphones[config.DeviceConfig.SelectedMicrophoneIndex];
            config.CommonConfig.SelectedSpeaker = config.DeviceConfig.Speakers[config.DeviceConfig.SelectedSpeakerIndex];
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseCommonConfig", FPSConfigManager.AllConfig.CommonConfig);
            return r;
        }

        /// <summary>
        /// Unlike the Response messages, wraps the config in a ConfigChanged envelope that carries
        /// the changed property's name and the config's name.
        /// </summary>
        internal Task SendConfigChanged(string propertyName, string configName, object config)
        {
            var r = FPSManagerWrapper.NotifyInGameAsync("ConfigChanged", new
                Models.InGame.ConfigChanged<object>
            {
                ChangedProperty = propertyName,
                ConfigName = configName,
                Config = config,
            });
            return r;
        }

        internal Task SendFPSConfigAsync()
        {
            var r = FPSManagerWrapper.NotifyInGameAsync("ResponseFPSConfig", FPSConfigManager.AllConfig.FPSConfig);
            return r;
        }

        internal async Task SendAllConfigToIngame()
        {


            // Sent one at a time in this order, each awaited before the next; ShortcutKeyConfig is
            // not among them.
            await this.SendScreenshotConfigAsync();
            await this.SendVideoCaptureConfigAsync();
            await this.SendCommonConfigChanged();
            await this.SendFPSConfigAsync();
            await this.SendStreamingConfigAsync();
            await this.SendWebcamConfigAsync();

        }
        #endregion
        /// <summary>
        /// Copies an incoming config onto the live config named by ConfigTypeName; null input or an
        /// unknown name leaves everything unchanged.
        /// </summary>
        public void IputData(ConfigCarrier inputData)
        {
            if (inputData == null)
            {
                return;
            }

            var allConfig = FPSConfigManager.AllConfig;
            // IsWait is true for the whole copy, so any handler that runs during the copy calls
            // delayExecuter while it is set.
            delayExecuter.IsWait = true;
            switch (inputData.ConfigTypeName)
            {
                case "AllConfig":
                    InputDataFromObj(allConfig, inputData.Config);

                    break;
                case "CommonConfig":
                    InputDataFromObj(allConfig.CommonConfig, inputData.Config);

                    break;
                case "FPSConfig":
                    InputDataFromObj(allConfig.FPSConfig, inputData.Config);

                    break;
                case "ScreenshotConfig":
                    InputDataFromObj(allConfig.ScreenshotConfig, inputData.Config);

                    break;
                case "ShortcutKeyConfig":
                    InputDataFromObj(allConfig.ShortcutKeyConfig, inputData.Config);

                    break;
                case "StreamingConfig":
                    InputDataFromObj(allConfig.StreamingConfig, inputData.Config);

                    break;
                case "VideoCaptureConfig":
                    InputDataFromObj(allConfig.VideoCaptureConfig, inputData.Config);

                    break;
                case "WebcamConfig":
                    InputDataFromObj(allConfig.WebcamConfig, inputData.Config);

                    break;
                case "DeviceConfig":
                    InputDataFromObj(allConfig.DeviceConfig, inputData.Config);

                    break;
                case "ConsoleViewerConfig":
                    InputDataFromObj(allConfig.ConsoleViewerConfig, inputData.Config);

                    break;
                default:
                    break;


            }
            delayExecuter.IsWait = false;
        }

        private void InputDataFromObj<T>(T source, object target)
        {
            // The parameter named target holds the incoming data and source is the live config;
            // the JSON round trip turns whatever form target has into a typed T.
            var sourceJson = JsonHelper.JsonSerialize(target);

            var data = JsonHelper.JsonDeserialize<T>(sourceJson);
            this.InputData(source, data);
        }
        private void InputData<T>(T source, T data)
        {
            // Only writable public instance properties are copied, each through its setter, so the
            // live object itself is kept and handlers attached to it stay attached; read-only
            // properties keep their current values.
            var propertys = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(m => m.CanWrite);
            foreach (var pro in propertys)
            {
                var value = pro.GetValue(data);
                pro.SetValue(source, value);
            }
        }


        public void Stop()
        {
            // Detaches every handler that Start attaches; removing one that is not attached does
            // nothing.
            FPSConfigManager.AllConfig.PropertyChanged -= AllConfig_PropertyChanged;
            FPSConfigManager.AllConfig.ScreenshotConfig.PropertyChanged -= ScreenshotConfig_PropertyChanged;
            FPSConfigManager.AllConfig.VideoCaptureConfig.PropertyChanged -= VideoCaptureConfig_PropertyChanged;
            FPSConfigManager.AllConfig.CommonConfig.PropertyChanged -= CommonConfig_PropertyChanged;
            FPSConfigManager.AllConfig.FPSConfig.PropertyChanged -= FPSConfig_PropertyChanged;
            FPSConfigManager.AllConfig.ShortcutKeyConfig.PropertyChanged -= ShortcutKeyConfig_PropertyChanged;
            FPSConfigManager.AllConfig.StreamingConfig.PropertyChanged -= StreamingConfig_PropertyChanged;
            FPSConfigManager.AllConfig.WebcamConfig.PropertyChanged -= WebcamConfig_PropertyChanged;
            FPSConfigManager.AllConfig.DeviceConfig.PropertyChanged -= DeviceConfig_PropertyChanged;

        }
    }
}
