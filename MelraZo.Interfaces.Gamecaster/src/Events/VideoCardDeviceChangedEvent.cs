/*
 * Prism pub/sub event that passes a bool payload to subscribers.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;

    public class VideoCardDeviceChangedEvent : PubSubEvent<bool>
    {
    }
}
