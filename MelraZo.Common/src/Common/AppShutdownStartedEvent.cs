/*
 * Prism event published with a null payload when shutdown begins.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Common.Common
{
    public class AppShutdownStartedEvent : PubSubEvent<object>
    {
    }
}
