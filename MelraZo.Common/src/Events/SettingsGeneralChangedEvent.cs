/*
 * Prism event type with an object payload and no members.
 */
namespace MelraZo.Common.Events
{
    public class SettingsGeneralChangedEvent : Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<object>
    {
    }
}
