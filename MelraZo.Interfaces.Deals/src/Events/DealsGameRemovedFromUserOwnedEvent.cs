/*
 * Prism event carrying a Game, kept distinct by type from DealsGameAddToUserOwnedEvent.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsGameRemovedFromUserOwnedEvent : PubSubEvent<Game>
    {
    }
}
