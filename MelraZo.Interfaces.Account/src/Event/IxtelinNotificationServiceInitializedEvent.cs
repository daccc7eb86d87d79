/*
 * Prism pub-sub event type with an untyped object payload and no members of its own.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    public class IxtelinNotificationServiceInitializedEvent : PubSubEvent<object>
    {
    }
}
