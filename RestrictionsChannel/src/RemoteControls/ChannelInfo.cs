/*
 * Holds the channel name and keys for the pub/sub service as returned by the remote controller,
 * and reads them from a JObject.
 */
using Newtonsoft.Json.Linq;

namespace RestrictionsChannel.RemoteControls
{
    public class ChannelInfo
    {
        string _channelName;
        string _authKey;
        string _pubKey;
        string _subKey;
        string _pubSubProvider;

        public string ChannelName {
            get {
                return _channelName;
            }
            set {
                _channelName = value;
            }
        }

        public string AuthKey {
            get {
                return _authKey;
            }
            set {
                _authKey = value;
            }
        }

        public string PubKey {
            get {
                return _pubKey;
            }
            set {
                _pubKey = value;
            }
        }

        public string SubKey {
            get {
                return _subKey;
            }
            set {
                _subKey = value;
            }
        }

        public string PubSubProvider {
            get {
                return _pubSubProvider;
            }
            set {
                _pubSubProvider = value;
            }
        }

        /// <summary>
        /// Maps channel, auth_key, publish_key, subscribe_key and pubsub_provider to the
        /// properties. A missing key gives null through the dynamic access and nothing is
        /// validated, so ProMonitor can receive null keys.
        /// </summary>
        public static ChannelInfo FromJson(JObject jObj) {
            dynamic json = jObj;
            ChannelInfo info = new ChannelInfo();

            info.ChannelName = (string)json.channel;
            info.AuthKey = (string)json.auth_key;
            info.PubKey = (string)json.publish_key;
            info.SubKey = (string)json.subscribe_key;
            info.PubSubProvider = (string)json.pubsub_provider;

            return info;
        }
    }
}
