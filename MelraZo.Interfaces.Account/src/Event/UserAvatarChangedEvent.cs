/*
 * Prism pub-sub event whose subscribers receive the affected User as payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class UserAvatarChangedEvent : PubSubEvent<User>
    {
    }
}
