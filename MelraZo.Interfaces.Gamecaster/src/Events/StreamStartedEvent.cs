/*
 * Prism pub/sub event delivering a GamecasterOperationInfo payload to each subscriber.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;
    using MelraZo.Interfaces.Gamecaster.Modes;

    public class StreamStartedEvent : PubSubEvent<GamecasterOperationInfo>
    {
    }
}
