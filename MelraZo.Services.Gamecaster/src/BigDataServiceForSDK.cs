/*
 * Turns the capture engine's screenshot, recording and streaming callbacks into usage events
 * published through EventService, each carrying a GamecasterOperationInfo. Start and stop handlers
 * share the static LastSessionId: a start stores a fresh Guid inside its task and a stop reads it
 * back inside its own task. A stop is therefore tied to its start only if the start task has
 * finished before the stop runs and no other start ran in between. Triggers go through
 * ConvertTrigger before publishing, and every handler returns early for Duration triggers.
 */
using System;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using Ixtelin.GameCaster.Common.InputInterface;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using Ixtelin.GameCaster.Common.Models;

namespace MelraZo.Services.Gamecaster
{
    /// <summary>
    /// Converts capture-engine callbacks into usage events; each handler runs on a thread-pool task
    /// and the returned task completes once the event is published.
    /// </summary>
    class BigDataServiceForSDK : IGameCasterDetectModule
    {
        /// <summary>
        /// Static and shared by recording and streaming: a start of either replaces it, and a stop
        /// reports whichever session started last.
        /// </summary>
        public static Guid LastSessionId { get; private set; }

        public Task CaptureImageAsync(string gameName, Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            return Task.Run(() => {
                // Duration-triggered operations publish no event.
                if (trigger == Ixtelin.GameCaster.Common.Models.TriggerType.Duration) return;
                // If GetEvent yields null, the null-conditional call publishes nothing and raises
                // no error.
                EventService.GetEvent<ImageCapturedEvent>()?.Publish(new GamecasterOperationInfo()
                {
                    GameName = gameName,
                    Trigger = ConvertTrigger(trigger)
                });
            });
        }

        /// <summary>
        /// The recording start event adds the video card name and the IsWinonaExist flag to the
        /// shared fields.
        /// </summary>
        public Task StartRecordingAsync(string gameName, string videoCardName, bool isWinonaExist, Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            return Task.Run(() => {
                // The check comes before the id is assigned, so a Duration start leaves the
                // previous LastSessionId in place.
                if (trigger == Ixtelin.GameCaster.Common.Models.TriggerType.Duration) return;
                // A new id is set before publishing so the matching stop event can carry the same
                // SessionID.
                LastSessionId = Guid.NewGuid();
                EventService.GetEvent<RecordStartedEvent>()?.Publish(new GamecasterOperationInfo()
                {
                    GameName = gameName,
                    Trigger = ConvertTrigger(trigger),
                    VideoCardName = videoCardName,
                    IsWinonaExist = isWinonaExist,
                    SessionID = LastSessionId.ToString()
                });
            });
        }

        public Task StartStreamingAsync(string gameName, string  streamingPlatform, string videoCardName, bool isWinonaExist, Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            return Task.Run(() => {
                if (trigger == Ixtelin.GameCaster.Common.Models.TriggerType.Duration) return;
                // Recording and streaming starts overwrite the same id, so starting a stream
                // during a recording changes the id the recording stop will report.
                LastSessionId = Guid.NewGuid();
                EventService.GetEvent<StreamStartedEvent>()?.Publish(new GamecasterOperationInfo()
                {
                    GameName = gameName,
                    Trigger = ConvertTrigger(trigger),
                    StreamPlatform = streamingPlatform,
                    VideoCardName = videoCardName,
                    IsWinonaExist = isWinonaExist,
                    SessionID = LastSessionId.ToString()
                });
            });
        }

        /// <summary>
        /// The stop event takes its elapsed time from the caller as given and reads LastSessionId
        /// only when the task runs.
        /// </summary>
        public Task StopRecordingAsync(string gameName, TimeSpan recordTime, Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            return Task.Run(() => {
                if (trigger == Ixtelin.GameCaster.Common.Models.TriggerType.Duration) return;
                EventService.GetEvent<RecordStoppedEvent>()?.Publish(new GamecasterOperationInfo()
                {
                    GameName = gameName,
                    Trigger = ConvertTrigger(trigger),
                    Time = recordTime,
                    SessionID = LastSessionId.ToString()
                });
            });
        }

        public Task StopStreamingAsync(string gameName, TimeSpan recordTime, string streamingPlatform, Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            return Task.Run(() => {
                if (trigger == Ixtelin.GameCaster.Common.Models.TriggerType.Duration) return;
                // StreamPlatform comes from this stop call's own argument, not from the matching
                // start, so the two events match only if callers pass the same value.
                EventService.GetEvent<StreamStoppedEvent>()?.Publish(new GamecasterOperationInfo()
                {
                    GameName = gameName,
                    Trigger = ConvertTrigger(trigger),
                    Time = recordTime,
                    StreamPlatform = streamingPlatform,
                    SessionID = LastSessionId.ToString()
                });
            });
        }

        /// <summary>
        /// Hotkey, Ingame and Webcam are mapped; every other trigger is reported as Hotkey.
        /// </summary>
        private GamecasterEventTrigger ConvertTrigger(Ixtelin.GameCaster.Common.Models.TriggerType trigger)
        {
            // For example, TriggerType.Webcam maps to GamecasterEventTrigger.Webcam. Duration
            // would fall to the default, but every handler returns before calling this method with
            // it.
            switch (trigger)
            {
                case Ixtelin.GameCaster.Common.Models.TriggerType.Hotkey:
                    return GamecasterEventTrigger.Hotkey;
                case Ixtelin.GameCaster.Common.Models.TriggerType.Ingame:
                    return GamecasterEventTrigger.InGame;
                case Ixtelin.GameCaster.Common.Models.TriggerType.Webcam:
                    return GamecasterEventTrigger.Webcam;
                default:
                    return GamecasterEventTrigger.Hotkey;
            }
        }
    }
}
