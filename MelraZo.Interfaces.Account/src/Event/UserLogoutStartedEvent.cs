using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    /// <summary>
    /// 用户退出开始
    /// </summary>
    public class UserLogoutStartedEvent : PubSubEvent<object>
    {
    }
}
