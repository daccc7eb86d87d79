namespace MelraZo.Common.Events
{
    /// <summary>
    /// 消息参数类型：object
    /// </summary>
    public class ShellHideEvent : Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<object>
    {
    }
}
