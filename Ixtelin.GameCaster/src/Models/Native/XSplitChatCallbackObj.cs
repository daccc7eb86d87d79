/*
 * Turns the chat service's callback interface into two .NET events. Connection callbacks become
 * ConnEvent, carrying the event name and code. Communication callbacks become CommEvent, carrying
 * the event, data, sender and target unchanged. Raw communication data is dropped. When no one
 * subscribes, a callback has no effect.
 */
using System;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.Models.Native
{
    /// <summary>
    /// Receives a chat service's callbacks and re-raises them as .NET events.
    /// </summary>
    public class XSplitChatCallbackObj : IXSplitServicesChatCallback
    {
        public event EventHandler<ConnEventArgs> ConnEvent;
        public event EventHandler<CommEventArgs> CommEvent;

        /// <summary>
        /// The Address argument is not passed on, so ConnEvent subscribers receive only Event and
        /// Code.
        /// </summary>
        public void OnConnEvent(string Event, string Code, string Address)
        {
            ConnEvent?.Invoke(this, new ConnEventArgs(Event, Code));
        }

        public void OnCommEvent(string Event, string Data, string Sender, string Target)
        {
            CommEvent?.Invoke(this, new CommEventArgs(Event, Data, Sender, Target));
        }

        public void OnRawCommEvent(string Data)
        {
        }
    }

    public class ConnEventArgs : EventArgs
    {
        public ConnEventArgs(string _event, string code)
        {
            Event = _event;
            Code = code;
        }

        public string Event { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Holds the four strings of one communication callback in the order the service supplies them.
    /// </summary>
    public class CommEventArgs : EventArgs
    {
        public CommEventArgs(string _event, string data, string sender, string target)
        {
            Event = _event;
            Data = data;
            Sender = sender;
            Target = target;
        }

        public string Event { get; set; }
        public string Data { get; set; }
        public string Sender { get; set; }
        public string Target { get; set; }
    }
}
