/*
 * Async contract that reports recording, streaming and screenshot actions with the game name and
 * their TriggerType. The stop calls carry a TimeSpan, and the start calls carry a video card name
 * and an isWinonaExist flag.
 */
using Ixtelin.GameCaster.Common.Models;
using System;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IGameCasterDetectModule
    {
        Task StartRecordingAsync(string gameName, string videoCardName, bool isWinonaExist, TriggerType trigger);
        Task StopRecordingAsync(string gameName, TimeSpan recordTime, TriggerType trigger);
        Task StartStreamingAsync(string gameName, string streamingPlatform, string videoCardName, bool isWinonaExist, TriggerType trigger);
        Task StopStreamingAsync(string gameName, TimeSpan recordTime, string streamingPlatform, TriggerType trigger);
        Task CaptureImageAsync(string gameName, TriggerType trigger);
    }
}
