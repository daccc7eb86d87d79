/*
 * Prism event type whose payload is a ShellOpenTriggers value.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Common;

namespace MelraZo.Common.Events
{
    public class ShellOpenEvent : PubSubEvent<ShellOpenTriggers>
    {
    }
}
