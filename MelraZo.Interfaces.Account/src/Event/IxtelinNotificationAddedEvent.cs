/*
 * Prism event carrying a List of IxtelinNotification, so one publish can deliver several
 * notifications.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;
using System.Collections.Generic;

namespace MelraZo.Interfaces.Account.Event
{
    public class IxtelinNotificationAddedEvent : PubSubEvent<List<IxtelinNotification>>
    {
    }
}
