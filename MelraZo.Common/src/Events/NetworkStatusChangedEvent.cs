using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Common.Events
{
    /// <summary>
    /// 网络连接状态发生改变的消息
    /// </summary>
    public class NetworkStatusChangedEvent : PubSubEvent<bool>
    {
    }
}
