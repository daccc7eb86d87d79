/*
 * Prism event type that delivers an Exception payload to subscribers.
 */
using System;
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Common.Events
{
    public class AppUnhandleExceptionEvent : PubSubEvent<Exception>
    {
    }
}
