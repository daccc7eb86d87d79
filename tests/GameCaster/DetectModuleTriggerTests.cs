/*
 * Checks that each recording start given to BigDataServiceForSDK publishes a RecordStartedEvent
 * carrying the trigger it was started with: Ingame arrives as InGame and Hotkey as Hotkey, in call
 * order. The subscription is removed in finally, so later publishes never reach this list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.Models;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Services.Gamecaster;
using Microsoft.Practices.Prism.PubSubEvents;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// The engine's start reports reach data tracking with the trigger they came from.
    /// </summary>
    public class DetectModuleTriggerTests
    {
        [Fact]
        public async Task RecordingStartedFromTheOverlayIsPublishedAsInGame()
        {
            GamecasterTestEnvironment.EnsureInitialized();
            var published = new List<GamecasterEventTrigger>();
            var recordStarted = EventService.GetEvent<RecordStartedEvent>();
            // PublisherThread runs the handler inside Publish, so the list is filled before each
            // await returns. The true keeps a strong reference to the lambda.
            var token = recordStarted.Subscribe(e => published.Add(e.Trigger), ThreadOption.PublisherThread, true);
            try
            {
                var module = new BigDataServiceForSDK();
                await module.StartRecordingAsync("Game", null, false, TriggerType.Ingame);
                await module.StartRecordingAsync("Game", null, false, TriggerType.Hotkey);
            }
            finally
            {
                recordStarted.Unsubscribe(token);
            }

            Assert.Equal(new[] { GamecasterEventTrigger.InGame, GamecasterEventTrigger.Hotkey }, published.ToArray());
        }
    }
}
