/*
 * Prism pub/sub event that delivers a GamecasterOperationInfo payload to subscribers.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;
    using MelraZo.Interfaces.Gamecaster.Modes;

    public class ImageCapturedEvent:PubSubEvent<GamecasterOperationInfo>
    {
    }
}
