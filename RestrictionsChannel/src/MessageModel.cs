/*
 * Models the broadcast message exchanged on the channel. MessageBase holds the msg_type tag, and
 * MessageBroadcast maps its MAC address to and from a JObject with the keys msg_type and
 * mac_address.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace RestrictionsChannel
{
    public class MessageBase
    {
        string _messageType;
        public string MessageType {
            get {
                return _messageType;
            }
            // Only subclasses set the type; MessageBroadcast fixes it in its constructor.
            protected set {
                _messageType = value;
            }
        }
    }

    public class MessageBroadcast: MessageBase
    {
        public const string MessageTypeName = "cortex_broadcast";

        string _macAddress;
        public MessageBroadcast() {
            MessageType = MessageTypeName;
        }

        public string MacAddress {
            get {
                return _macAddress;
            }
            set {
                _macAddress = value;
            }
        }

        public static bool CheckMessageType(JObject jObj) {
            // A missing msg_type reads as null through the dynamic access, so it compares unequal
            // and the method returns false.
            return (string)((dynamic)jObj).msg_type == MessageTypeName;
        }

        public static MessageBroadcast FromJson(JObject jObj) {
            if (!CheckMessageType(jObj))
                throw new Exception($"msg_type must be {MessageTypeName}.");

            MessageBroadcast msg = new MessageBroadcast();
            // A missing mac_address leaves MacAddress null.
            msg._macAddress = (string)((dynamic)jObj).mac_address;

            return msg;
        }

        public JObject ToJson() {
            JObject jObj = new JObject();

            jObj.Add("msg_type", MessageTypeName);
            jObj.Add("mac_address", _macAddress);

            return jObj;
        }
    }
}
