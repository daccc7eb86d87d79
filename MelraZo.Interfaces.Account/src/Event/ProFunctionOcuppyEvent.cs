using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Account.Event
{
    /// <summary>
    /// 占用pro功能
    /// </summary>
    public class ProFunctionOcuppyEvent : PubSubEvent<object>
    {

    }
}
