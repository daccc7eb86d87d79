/*
 * Prism event that publishes a component's download status and percentage as a
 * ComponentDownloadInfo.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class ComponentDownlaodInfoChangedEvent : PubSubEvent<ComponentDownloadInfo>
    {
    }
}
