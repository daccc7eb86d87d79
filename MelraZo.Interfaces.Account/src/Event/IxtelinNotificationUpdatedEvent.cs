/*
 * Prism event whose payload is a single IxtelinNotification rather than a list.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class IxtelinNotificationUpdatedEvent : PubSubEvent<IxtelinNotification>
    {
    }
}
