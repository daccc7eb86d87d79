/*
 * Prism pub-sub event type with an untyped object payload and no members.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    public class LoginCancelledEvent : PubSubEvent<object>
    {
    }
}
