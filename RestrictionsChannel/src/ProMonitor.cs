/*
 * Tracks whether another machine has claimed the shared resource, using a PubNub channel. Init
 * stores the remote controller settings and this machine's identity, finding the MAC address
 * through WMI when none is given; Init must run before UsePro or UnusePro. Both of those first
 * call EnsureInitPubnub, which fetches ChannelInfo from the remote controller and builds the
 * client once. UsePro then resubscribes and publishes this machine's MAC, while UnusePro
 * unsubscribes. An incoming broadcast whose MAC differs from ours raises ProOccupiedEvent, and
 * errors inside UsePro and UnusePro are reported through PrintLogEvent instead of being thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PubNubMessaging.Core;
using RestrictionsChannel.Commons;
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace RestrictionsChannel
{
    public interface IProMonitor
    {
        void Init(string remoteControllerUrl, string uuid, string token, string clientID, string macAddress);
        void Init(string remoteControllerUrl, string uuid, string token, string clientID);
        Task UsePro();
        Task UnusePro();

        event EventHandler ProOccupiedEvent;
    }

    public class ProMonitorLogEventArgs: EventArgs
    {
        string _message;
        public string Message {
            get {
                return _message;
            }
            set {
                _message = value;
            }
        }
    }

    public enum ProMonitorStatuses
    {
        UsePro, UnusePro
    }

    public class ProMonitor: IProMonitor
    {
        Pubnub _pubnub;

        string _clientID;
        string _macAddress;
        string _uuid;
        RemoteControls.IRemoteController _remoteController;
        RemoteControls.ChannelInfo _channelInfo;

        /// <summary>
        /// Last requested operation. It starts as UnusePro and is read only by
        /// SubscribeFailedCallback, to choose the wording of its log text.
        /// </summary>
        ProMonitorStatuses _status;

        void NotifyOfProOccupiedEvent() {
            ProOccupiedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ProOccupiedEvent;

        void NotifyOfPrintLogEvent(string msg) {
            PrintLogEvent?.Invoke(this, new ProMonitorLogEventArgs {
                Message = msg
            });

            DebugHelper.Print(msg);
        }

        public event EventHandler<ProMonitorLogEventArgs> PrintLogEvent;

        public ProMonitor() {
            _status = ProMonitorStatuses.UnusePro;
        }

        public void Init(string remoteControllerUrl, string uuid, string token, string clientID) {
            // Takes the first adapter, in WMI enumeration order, whose IPEnabled is true; if there
            // is none, the method throws before the inner Init runs.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string macAddress = string.Empty;
            foreach (ManagementObject mo in moc) {
                if ((bool)mo["IPEnabled"]) {
                    macAddress = mo["MacAddress"].ToString();
                    break;
                }
            }
            if (string.IsNullOrEmpty(macAddress))
                throw new Exception("Get mac address failed.");
            Init(remoteControllerUrl, uuid, token, clientID, macAddress);
        }

        /// <summary>
        /// A repeated call replaces the controller and the identity fields but keeps any cached
        /// _channelInfo and _pubnub, so those stay tied to the first successful fetch.
        /// </summary>
        public void Init(string remoteControllerUrl, string uuid, string token, string clientID, string macAddress) {
            _remoteController = new RemoteControls.RemoteController();
            _remoteController.Init(remoteControllerUrl, token);

            _clientID = clientID;
            _macAddress = macAddress;
            _uuid = uuid;
        }

        public async Task UsePro() {
            _status = ProMonitorStatuses.UsePro;

            try {
                await EnsureInitPubnub();

                // Unsubscribe always comes before Subscribe, so a repeated UsePro goes through the
                // same unsubscribe-then-subscribe sequence; only Unsubscribe is given the
                // disconnect callback.
                _pubnub.Unsubscribe<string>(_channelInfo.ChannelName, SubscribeCallback, SubscribeConnectCallback, SubscribeDisconnectCallback, SubscribeFailedCallback);
                _pubnub.Subscribe<string>(_channelInfo.ChannelName, SubscribeCallback, SubscribeConnectCallback, SubscribeFailedCallback);

                MessageBroadcast msg = new MessageBroadcast();
                msg.MacAddress = _macAddress;
                // Publishes an indented JSON string such as {"msg_type": "cortex_broadcast",
                // "mac_address": "<this MAC>"}; if it is delivered back to this subscriber,
                // SubscribeCallback ignores it because the MAC matches.
                string msgStr = msg.ToJson().ToString(Formatting.Indented);

                bool publishResult = _pubnub.Publish<string>(_channelInfo.ChannelName, msgStr, PublishCallback, PublishFailedCallback);
                // A false result from Publish throws here and the catch below logs it, so no
                // exception reaches the caller of UsePro.
                if (!publishResult)
                    throw new Exception("Publish failed.");
            } catch (Exception ex) {
                NotifyOfPrintLogEvent($"UseProBase failed.\r\n{ex}");
            }
        }

        public async Task UnusePro() {
            _status = ProMonitorStatuses.UnusePro;

            try {
                await EnsureInitPubnub();

                _pubnub.Unsubscribe<string>(_channelInfo.ChannelName, SubscribeCallback, SubscribeConnectCallback, SubscribeDisconnectCallback, SubscribeFailedCallback);
            } catch (Exception ex) {
                NotifyOfPrintLogEvent($"UnuseProBase failed.\r\n{ex}");
            }
        }

        /// <summary>
        /// Lazy one-time setup. If GetChannel fails, _channelInfo stays null and the next call
        /// retries; if only the client constructor fails, a retry reuses the cached ChannelInfo.
        /// </summary>
        async Task EnsureInitPubnub() {
            if (_pubnub != null)
                return;

            if (_channelInfo == null) {
                if (_remoteController == null)
                    throw new InvalidOperationException("Not initialized.");

                try {
                    _channelInfo = await _remoteController.GetChannel(_clientID, _macAddress);
                } catch (Exception ex) {
                    throw new Exception("Get ChannelInfo from remote controller failed.", ex);
                }
            }

            _pubnub = new Pubnub(_channelInfo.PubKey, _channelInfo.SubKey);
            _pubnub.AuthenticationKey = _channelInfo.AuthKey;
        }

        /// <summary>
        /// Expects msg to be a JSON array whose first element is the published message as a JSON
        /// string, which is parsed a second time. Messages of other types return silently, and
        /// unparsable input is logged and dropped.
        /// </summary>
        void SubscribeCallback(string msg) {
            DebugHelper.Print(msg);

            MessageBroadcast message = null;
            try {
                JArray jArr = JArray.Parse(msg);
                JObject jObj = JObject.Parse((string)jArr[0]);
                if (MessageBroadcast.CheckMessageType(jObj)) {
                    message = MessageBroadcast.FromJson(jObj);
                } else {
                    return;
                }
            } catch (Exception ex) {
                NotifyOfPrintLogEvent($"Parse json string failed.\r\nmsg:\r\n{msg}\r\n{ex}");
                return;
            }

            // Only a broadcast carrying a different MAC counts as another machine taking the
            // resource; a broadcast with our own MAC is ignored.
            if (message != null && message.MacAddress != _macAddress) {
                NotifyOfProOccupiedEvent();
            }
        }

        private void SubscribeConnectCallback(string msg) {
            DebugHelper.Print(msg);
        }

        private void SubscribeDisconnectCallback(string msg) {
            DebugHelper.Print(msg);
        }

        private void SubscribeFailedCallback(PubnubClientError error) {
            // The wording follows the status at the time the failure arrives, not at the time the
            // request was made.
            ProMonitorStatuses currentStatus = _status;
            switch (currentStatus) {
                case ProMonitorStatuses.UsePro:
                    NotifyOfPrintLogEvent($"Subscribe failed.\r\n{error}");
                    break;
                case ProMonitorStatuses.UnusePro:
                    NotifyOfPrintLogEvent($"Unsubscribe failed.\r\n{error}");
                    break;
                default:
                    NotifyOfPrintLogEvent($"Unkown subscribe operation failed.\r\n{error}");
                    break;
            }
        }

        private void PublishCallback(string msg) {
            DebugHelper.Print(msg);
        }

        private void PublishFailedCallback(PubnubClientError error) {
            NotifyOfPrintLogEvent($"Publish failed.\r\n{error}");
        }
    }
}
