/*
 * Prism event whose payload is a Game object, handed to subscribers by reference.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsGameAddToUserOwnedEvent : PubSubEvent<Game>
    {
    }
}
