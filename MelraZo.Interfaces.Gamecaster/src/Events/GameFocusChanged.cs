/*
 * Prism pub/sub event whose subscribers receive a single bool payload.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;

    public class GameFocusChanged : PubSubEvent<bool>
    {
    }
}
