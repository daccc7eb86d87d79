/*
 * Wraps the XSplit services COM objects to open a Twitch chat session, pass incoming chat activity
 * on to the in-game chat notifications, and send messages. Start builds a services manager, a
 * callback object and a query that carries the channel name and OAuth token. It then runs a
 * synchronous "InitChat" query, and the returned "chat" interface later carries outgoing messages.
 * Connection state comes from the callback's connection events, not from Start's return value;
 * socket errors or disconnects restart the session while authorization info remains. Stop clears
 * that info, so later disconnect events do not reconnect.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.Native;
using Ixtelin.GameCaster.Native;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.StreamingWrappers {
    public class TwitchChatHelper {

        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }

        private TwitchAuthorizationInfo _info;
        private XSplitServicesMgr streamServiceMgr;
        private XSplitChatCallbackObj chatCallback;
        private XSplitServicesQuery chatQuery;
        private XSplitServicesQuery chatQueryResult;
        private IXSplitServicesQuery chatQueryResultInterface;

        public TwitchChatHelper(TwitchAuthorizationInfo info) {
            this._info = info;
        }


        private string _channelName;
        public Task<bool> Start(string channelName) {
            return Task.Run(() => {
                // Refuses to start while a session is live or pending, or after Stop has cleared
                // the authorization info, returning false without changing any state.
                if(IsConnected || IsConnecting || this._info == null)
                    return false;

                this._channelName = channelName;
                IsConnecting = true;
                streamServiceMgr = new XSplitServicesMgr();
                streamServiceMgr.Configuration = SingletonBase<FPSService>.Instance.XConfiguration;

                // Unhooks the previous callback object when restarting after a disconnect, so the
                // old object cannot deliver duplicate events to these handlers.
                if(chatCallback != null) {
                    chatCallback.CommEvent -= chatCBObj_CommEvent;
                    chatCallback.ConnEvent -= chatCallback_ConnEvent;
                }
                chatCallback = new XSplitChatCallbackObj();
                chatCallback.CommEvent += chatCBObj_CommEvent;
                chatCallback.ConnEvent += chatCallback_ConnEvent;    

                chatQuery = new XSplitServicesQuery();
                chatQuery.set_Interface("callback", chatCallback);

                chatQuery["username"] = channelName;
                chatQuery["password"] = "";
                chatQuery["access_token"] = _info.OauthToken;

                try {
                    chatQueryResult = chatQuery.QuerySync("twitch", "InitChat");
                    chatQueryResultInterface = chatQueryResult.get_Interface("chat") as IXSplitServicesQuery;


                    // True only means InitChat returned; IsConnected stays false until ConnEvent
                    // reports "connect" with code "connected".
                    return true;
                } catch(Exception e) {
                    SingletonBase<FPSService>.Instance.PrintLog(string.Format("TwitchChatHelper Initlize Error {0}", e.Message), isImportant: true);
                    // Resets IsConnecting so the guard at the top does not block later Start
                    // calls.
                    this.IsConnecting = false;
                }

                return false;
            });
        }

        public Task Stop() {
            return Task.Run(() => {
                // _info is set only in the constructor, so clearing it here means this instance
                // can never start again and the disconnect handler stops reconnecting.
                _info = null;
                if(chatCallback != null) {
                    chatCallback.CommEvent -= chatCBObj_CommEvent;
                    chatCallback.ConnEvent -= chatCallback_ConnEvent;
                    // With IsConnected false, SendMessage returns false from now on.
                    this.IsConnected = this.IsConnecting = false;
                    if(chatQuery != null) {
                        Marshal.ReleaseComObject(chatQuery);
                    }
                    chatQuery = null;
                }
            });
        }
        public Task<bool> SendMessage(string message) {
            return Task.Run(() => {
                // Sending needs the state confirmed by ConnEvent, not just a successful Start.
                if(IsConnected && chatQueryResultInterface != null) {
                    chatQueryResultInterface.SendCommEvent("message", message, "");
                    return true;
                }
                return false;
            });
        }


        private async void chatCallback_ConnEvent(object sender, ConnEventArgs e) {
            Ixtelin.GameCaster.Common.SingletonBase<FPSService>.Instance.PrintLog(string.Format("chatCallback_ConnEvent-----------{0}", e.Event));
            switch(e.Event) {
                case "connect":
                    if("connected".Equals(e.Code)) {
                        this.IsConnected = true;
                        this.IsConnecting = false;
                    }
                    break;
                case "socket":
                case "disconnect":
                    // Any "socket" event counts as a drop whatever its code; a "disconnect" event
                    // counts only when its code is "disconnected".
                    if("disconnected".Equals(e.Code) || e.Event == "socket") {
                        this.IsConnected = false;
                        this.IsConnecting = false;
                    }
                    // These early returns also skip the disconnect notification below.
                    if(FPSConfigManager.GetSelectedStreamingAccount() == null)
                        return;

                    if(_info == null)
                        return;
                    // Reuses the last channel name; Start returns false if the flags were not
                    // cleared above, for example for a "disconnect" event with another code.
                    await Start(this._channelName);

                    break;
                default:
                    break;
            }
            // Every event other than "connect" is reported as a disconnect; a "connect" event
            // whose code is not "connected" is reported as still connecting.
            if(e.Event != "connect") {
                await FPSManagerWrapper.NotifyInGameChatDisconnect();
            }
            else if(e.Event == "connect") {
                if(e.Code == "connected") {
                    await FPSManagerWrapper.NotifyIngameChatConnected();
                }
                else {
                    await FPSManagerWrapper.NotifyIngameChatConnecting();
                }
            }
        }

        /// <summary>
        /// Forwards join, user-list and message events to the in-game chat; "server", "mode" and
        /// any other event are only logged.
        /// </summary>
        private async void chatCBObj_CommEvent(object sender, CommEventArgs e) {
            Ixtelin.GameCaster.Common.SingletonBase<FPSService>.Instance.PrintLog(string.Format("chatCBObj_CommEvent-----------{0}", e.Event));
            switch(e.Event) {
                case "join":
                    await FPSManagerWrapper.NotifyIngameChatJoin(e.Sender, e.Target);
                    break;
                case "names":
                    await FPSManagerWrapper.NotifyIngameChatUserList(e.Data, e.Target);
                    break;
                case "message":
                    await FPSManagerWrapper.NotifyIngameChatMessage(e.Data, e.Sender, e.Target);
                    break;
                case "server":
                    break;
                case "mode":
                    break;
            }
        }
    }
}
