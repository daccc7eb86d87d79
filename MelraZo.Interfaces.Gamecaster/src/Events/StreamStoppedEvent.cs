/*
 * Prism pub/sub event whose payload is a GamecasterOperationInfo record.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;
    using MelraZo.Interfaces.Gamecaster.Modes;

    public class StreamStoppedEvent : PubSubEvent<GamecasterOperationInfo>
    {
    }
}
