/*
 * Prism pub-sub event whose subscribers receive an UpdateInfo describing the update.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class IxtelinUpdateAvailableEvent : PubSubEvent<UpdateInfo>
    {
    }
}
