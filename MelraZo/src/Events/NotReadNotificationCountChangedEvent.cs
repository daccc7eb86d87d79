/*
 * Event type whose payload is a single Int32, published through Prism's event aggregator.
 */
using System;
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Events
{
    public class NotReadNotificationCountChangedEvent : PubSubEvent<Int32>
    {
    }
}
