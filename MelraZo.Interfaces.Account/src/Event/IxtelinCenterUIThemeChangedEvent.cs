/*
 * Prism pub-sub event whose subscribers receive a ThemeNames value as the payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Common;

namespace MelraZo.Interfaces.Account.Event
{
    public class IxtelinCenterUIThemeChangedEvent : PubSubEvent<ThemeNames>
    {
    }
}
