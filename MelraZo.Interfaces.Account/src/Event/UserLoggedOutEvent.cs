/*
 * Prism pub-sub event whose subscribers receive the logged-out User as payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class UserLoggedOutEvent : PubSubEvent<User>
    {
    }
}
