// Stand-in for the PubNub C# SDK 3.x (PubNubMessaging.Core), not served by any registry, and for the
// PubNub service it talks to: a plain in-process channel. What is published on a channel under a
// subscribe key reaches every client subscribed to that channel under the same key, as the SDK's
// callbacks deliver it: a JSON array [message, timetoken, channel].
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PubNubMessaging.Core
{
    public class PubnubClientError
    {
        public PubnubClientError(string message) { Message = message; }

        public string Message { get; private set; }

        public override string ToString() { return Message; }
    }

    public class Pubnub
    {
        private class Subscription
        {
            public Pubnub Client;
            public string Channel;
            public Delegate Callback;
        }

        private static readonly List<Subscription> Subscriptions = new List<Subscription>();
        private readonly string _publishKey;
        private readonly string _subscribeKey;

        public Pubnub(string publishKey, string subscribeKey)
        {
            _publishKey = publishKey;
            _subscribeKey = subscribeKey;
        }

        public string AuthenticationKey { get; set; }

        /// <summary>
        /// errorCallback is never called, and the connect reply comes at once on the calling
        /// thread, unlike the SDK, which connects to the service asynchronously.
        /// </summary>
        public void Subscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<PubnubClientError> errorCallback)
        {
            lock (Subscriptions)
                Subscriptions.Add(new Subscription { Client = this, Channel = channel, Callback = userCallback });
            connectCallback(Reply<T>(new JArray(1, "Connected", channel)));
        }

        public void Unsubscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<T> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            int removed;
            lock (Subscriptions)
                removed = Subscriptions.RemoveAll(s => s.Client == this && s.Channel == channel);
            if (removed > 0)
                disconnectCallback(Reply<T>(new JArray(1, "Unsubscribed from " + channel, channel)));
        }

        public bool Publish<T>(string channel, object message, Action<T> userCallback, Action<PubnubClientError> errorCallback)
        {
            if (string.IsNullOrEmpty(_publishKey))
            {
                errorCallback(new PubnubClientError("Publish key is missing."));
                return false;
            }
            string timetoken = (DateTime.UtcNow.Ticks / 1000).ToString();
            List<Subscription> receivers;
            lock (Subscriptions)
                receivers = Subscriptions.Where(s => s.Channel == channel && s.Client._subscribeKey == _subscribeKey).ToList();
            foreach (var receiver in receivers)
                ((Action<T>)receiver.Callback)(Reply<T>(new JArray(JToken.FromObject(message), timetoken, channel)));
            userCallback(Reply<T>(new JArray(1, "Sent", timetoken)));
            return true;
        }

        private static T Reply<T>(JArray reply)
        {
            return (T)(object)reply.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
