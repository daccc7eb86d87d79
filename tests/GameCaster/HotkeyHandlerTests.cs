/*
 * Sends the overlay key commands through FPSService.HandleCommandAsync on the shared singleton,
 * with a default config and no game in the engine. The talk keys are checked against the
 * push-to-talk setting and the engine's mic status. The screenshot key is checked to fail and to
 * report nothing to the detect module, whose fake records each call it gets.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.GameCaster;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Models;
using Xunit;

namespace MelraZo.Tests.GameCaster
{
    /// <summary>
    /// The overlay's key commands (KeyPressed_...) as the engine dispatches them. No capture engine runs
    /// here, so the engine has no game to take a screenshot of.
    /// </summary>
    [Collection("GameCaster")]
    public class HotkeyHandlerTests
    {
        /// <summary>
        /// Records each call by name, plus the game name for screenshots, so a test can see which
        /// reports reached data tracking.
        /// </summary>
        private class DetectModule : IGameCasterDetectModule
        {
            public readonly List<string> Calls = new List<string>();
            public Task StartRecordingAsync(string gameName, string videoCardName, bool isWinonaExist, TriggerType trigger) { Calls.Add("StartRecording"); return Task.FromResult(0); }
            public Task StopRecordingAsync(string gameName, TimeSpan recordTime, TriggerType trigger) { Calls.Add("StopRecording"); return Task.FromResult(0); }
            public Task StartStreamingAsync(string gameName, string streamingPlatform, string videoCardName, bool isWinonaExist, TriggerType trigger) { Calls.Add("StartStreaming"); return Task.FromResult(0); }
            public Task StopStreamingAsync(string gameName, TimeSpan recordTime, string streamingPlatform, TriggerType trigger) { Calls.Add("StopStreaming"); return Task.FromResult(0); }
            public Task CaptureImageAsync(string gameName, TriggerType trigger) { Calls.Add("CaptureImage " + gameName); return Task.FromResult(0); }
        }

        [Fact]
        public void TalkKeyTurnsTheMicOnWhilePressedOnlyInPushToTalk()
        {
            // The eighth interface, the detect module, is null here, so only the config and mic
            // state are observed.
            FPSService.Instance.InitInterface(null, new FakeActivation(), null, null, null, null, null, null, null);
            FPSConfigManager.InitlizeConfig(AllConfig.CreateDefaultConfig());
            var common = FPSConfigManager.AllConfig.CommonConfig;

            // With the default config, where push-to-talk is off, the talk key leaves RecordMic
            // off.
            FPSService.Instance.HandleCommandAsync(1, "KeyPressed_StartTalk", null).Wait();
            Assert.False(common.RecordMic);

            // With push-to-talk on, StartTalk opens the mic and StopTalk closes it, both in the
            // config and in the engine's MicStatus.
            common.IsPressToTalk = true;
            FPSService.Instance.HandleCommandAsync(1, "KeyPressed_StartTalk", null).Wait();
            Assert.True(common.RecordMic);
            Assert.True(XSplitGameCasterEx.Instance.MicStatus.IsOpen);
            FPSService.Instance.HandleCommandAsync(1, "KeyPressed_StopTalk", null).Wait();
            Assert.False(common.RecordMic);
            Assert.False(XSplitGameCasterEx.Instance.MicStatus.IsOpen);
        }

        [Fact]
        public void ScreenshotKeyWithNoGameInTheEngineFailsAndIsNotReported()
        {
            var detect = new DetectModule();
            FPSService.Instance.InitInterface(null, new FakeActivation(), null, null, null, null, null, detect, null);
            FPSConfigManager.InitlizeConfig(AllConfig.CreateDefaultConfig());

            // With no game attached to the engine, capture yields CaptureResult.Failure and the
            // detect module is never called.
            var result = FPSService.Instance.HandleCommandAsync(1, "KeyPressed_CaptureImage", null).Result;

            Assert.False(result.IsSuccess);
            Assert.Equal(CaptureResult.Failure, result.Data);
            Assert.Empty(detect.Calls);
        }
    }
}
