/*
 * Prism pub-sub event whose subscribers receive a string rather than a UserSetting.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    public class UserSettingChangedEvent : PubSubEvent<string>
    {

    }
}
