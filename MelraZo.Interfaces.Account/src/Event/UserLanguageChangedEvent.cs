/*
 * Prism pub-sub event whose subscribers receive a language as a string.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    public class UserLanguageChangedEvent : PubSubEvent<string>
    {

    }
}
