/*
 * Prism event whose payload is only the ThirdpartPlatforms value, not the account.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account.Event
{
    public class ThirdpartAccountLoggedOutEvent : PubSubEvent<ThirdpartPlatforms>
    {
    }
}
