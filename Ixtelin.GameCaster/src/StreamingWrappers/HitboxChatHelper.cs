/*
 * Keeps a Hitbox chat connection open over a Socket.IO-style WebSocket and relays chat between the
 * stream account and the game. Start runs LoopStart, which polls for chat servers, asks the first
 * server for a session id and then opens a WebSocket whose message handler feeds ResolveMessage.
 * On the server's "1::" frame the helper joins the account's channel and flushes messages queued
 * while offline. A "loginMsg" naming the account marks it connected, and "chatMsg" frames not
 * flagged as from the owner go to the game. When the socket closes, LoopStart is rerun until it
 * succeeds, the socket is replaced, or Stop clears the credentials.
 */
#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Native;
using WebSocketSharp;

#endregion

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// Connection state lives in the instance fields, and the async socket callbacks change it
    /// outside any lock, except for the message queue.
    /// </summary>
    public class HitboxChatHelper
    {
        #region Properties

        /// <summary>
        /// Current socket; the handlers compare the event sender against it so that events from a
        /// replaced socket are ignored.
        /// </summary>
        private WebSocketSharp.WebSocket _ws;
        /// <summary>
        /// Credentials for the channel; Stop sets this to null, which also ends the reconnect loop
        /// in _ws_OnClose.
        /// </summary>
        private HitboxAuthorizationInfo _info;
        /// <summary>
        /// Serialized chat payloads, without the "5:::" prefix, waiting for the next channel join;
        /// guarded by cacheMessageSemaphore.
        /// </summary>
        private Queue<string> cacheMessage = new Queue<string>();
        private SemaphoreSlim cacheMessageSemaphore = new SemaphoreSlim(1, 1);

        public bool IsConnected
        {
            get; private set;
        }

        public bool IsConnecting
        {
            get; private set;
        }

        #endregion

        #region Internal field

        /// <summary>
        /// Ensures only the first "1::" frame after each LoopStart triggers a join and a queue
        /// flush.
        /// </summary>
        private bool isJoiningChannel;

        /// <summary>
        /// Time of the last "2::" frame; _ws_OnClose uses it to decide whether reconnect
        /// notifications are shown.
        /// </summary>
        private DateTime lastDisconnectTime;
        /// <summary>
        /// Set by Start and cleared by Stop; the polling loops in LoopStart exit once it is false.
        /// </summary>
        private bool isStart;
        #endregion

        #region Constructor

        public HitboxChatHelper(HitboxAuthorizationInfo info)
        {
            _info = info;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// LoopStart is not awaited, so this returns true at once while connecting goes on in the
        /// background; a second call while started does nothing.
        /// </summary>
        public bool Start(bool showConnecting = true)
        {
            if (isStart)
                return true;
            isStart = true;
            LoopStart(showConnecting);
            return true;
        }

        public async Task Stop()
        {
            try
            {
                // Cleared before anything else so that any LoopStart still polling stops retrying.
                isStart = false;
                await Task.Run(() =>
                {
                    _info = null;
                    if (_ws != null)
                    {
                        // Handlers are detached before Close, so this close never reaches
                        // _ws_OnClose and no reconnect starts.
                        _ws.OnMessage -= _ws_OnMessage;
                        _ws.OnError -= _ws_OnError;
                        _ws.OnClose -= _ws_OnClose;
                        _ws.Close();
                        isJoiningChannel = false;
                    }
                });
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog(String.Format("hitbox chat stop Error: {0}", ex), true);
            }
            finally
            {
                // SetIsConnecting(false) sends the disconnect notice, while SetIsConnected(false)
                // only resets the flag, because it notifies for true only.
                await SetIsConnecting(false);
                await SetIsConnected(false);
            }
        }

        /// <summary>
        /// Builds the Socket.IO event frame: "5:::" followed by JSON naming the event "message" and
        /// carrying a joinChannel argument for the account's lower-cased channel. If _info is null
        /// the channel, name and token are null.
        /// </summary>
        public async Task<bool> JoinChannel()
        {
            var arg = new ServerParameter();
            arg.Args = new List<object>();
            arg.Args.Add(
                new HitboxArg<HitboxParams>()
                {
                    Method = "joinChannel",
                    Params = new HitboxParams()
                    {
                        Channel = _info?.AccoutName.ToLower(),
                        isAdmin = true,
                        name = _info?.AccoutName,
                        token = _info?.Token
                    }
                });
            arg.Name = "message";
            var json = JsonConvert.SerializeObject(arg);
            return await WebSocketSend("5:::" + json);
        }

        /// <summary>
        /// Sends at once when connected; otherwise the payload is queued and true is returned, and
        /// it goes out on the next join.
        /// </summary>
        public async Task<bool> SendChatMessage(string message)
        {
            // Without credentials nothing can be addressed, so the message is dropped and false is
            // returned.
            if (_info == null)
                return false;
            var serSend = new ServerParameter();
            serSend.Args = new List<object>();
            serSend.Args.Add(
                new HitboxArg<HitboxchatMsg>()
                {
                    Method = "chatMsg",
                    Params =
                        new HitboxchatMsg()
                        {
                            channel = _info?.AccoutName.ToLower(),
                            name = _info.AccoutName,
                            nameColor = "D35C33",
                            text = message
                        }
                });
            serSend.Name = "message";
            var json = JsonConvert.SerializeObject(serSend);

            // IsConnected becomes true only after a matching loginMsg, so messages sent between
            // socket open and login are queued.
            if (IsConnected)
            {
                return await WebSocketSend("5:::" + json);
            }
            //缓存发送信息
            await cacheMessageSemaphore.WaitAsync();
            cacheMessage.Enqueue(json);
            cacheMessageSemaphore.Release();
            return true;
        }

        #endregion

        #region Web Socket

        /// <summary>
        /// The async void handler runs the reconnect loop itself. Example: if the last "2::" came
        /// 30 seconds ago, isDisconnected is false and the state changes and retries produce no
        /// notifications; after 120 seconds or more they do.
        /// </summary>
        private async void _ws_OnClose(object sender, CloseEventArgs e)
        {
            var ws = sender as WebSocketSharp.WebSocket;
            // A close from a socket that has been replaced by LoopStart is ignored.
            if (ws != _ws)
            {
                return;
            }
            SingletonBase<FPSService>.Instance.PrintLog("HitboxChatHelper ws_OnClose " + e.Reason, false);
            //如果是因为关闭socket连接导致的异常,那么就不显示重连提示
            var isDisconnected = ((DateTime.Now - lastDisconnectTime) > TimeSpan.FromSeconds(120));
            await SetIsConnected(false, isDisconnected);
            await SetIsConnecting(false, isDisconnected);
            var isStartSuccessed = false;
            // Each pass reruns the whole server lookup; LoopStart returns false when Start has
            // been cancelled or the connect throws, so the loop retries until the socket changes
            // or _info is cleared.
            while (!isStartSuccessed)
            {
                if (ws != _ws)
                {
                    break;
                }
                if (_info == null)
                    break;
                isStartSuccessed = await LoopStart(isDisconnected);
            }
        }

        private void _ws_OnError(object sender, ErrorEventArgs e)
        {
            SingletonBase<FPSService>.Instance.PrintLog("HitboxChatHelper ws_OnError " + e.Message, false);
        }

        private void _ws_OnMessage(object sender, MessageEventArgs e)
        {
            SingletonBase<FPSService>.Instance.PrintLog("HitboxChatHelper ws_OnMessage " + e.Data, false);
            try
            {
                ResolveMessage(e.Data);
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog($"HitboxChatHelper ResolveMessage Ex:{ex}", true);
            }
        }

        /// <summary>
        /// Parses one incoming frame; exceptions are logged here because async void cannot pass
        /// them to the caller's try block.
        /// </summary>
        private async void ResolveMessage(string data)
        {
            try
            {
                if (String.IsNullOrEmpty(data))
                    return;
                // "1::" is the Socket.IO connect acknowledgement; the join is sent first, then the
                // queue is drained under the semaphore so SendChatMessage cannot enqueue during
                // the flush.
                if (data == "1::" && isJoiningChannel == false)
                {
                    isJoiningChannel = true;
                    await JoinChannel();
                    //缓存中的信息
                    await cacheMessageSemaphore.WaitAsync();
                    while (cacheMessage.Count > 0)
                    {
                        var message = cacheMessage.Dequeue();
                        await WebSocketSend("5:::" + message);
                    }
                    cacheMessageSemaphore.Release();
                }
                else if (data == "2::")
                {
                    // "2::" is a heartbeat; its timestamp feeds the 120-second test in
                    // _ws_OnClose.
                    lastDisconnectTime = DateTime.Now;
                }
                // Only event frames carry JSON. Example: "5:::{...}" loses its first four
                // characters, leaving the JSON object.
                if (!data.Contains("5:::"))
                    return;
                data = data.Substring(4);
                var settings = new JsonSerializerSettings()
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };
                // Each entry in Args is itself a JSON string, so it is parsed once to read Method
                // and again into the typed shape for that method.
                var serverResult = JsonConvert.DeserializeObject<ServerResult>(data, settings);
                var args = serverResult.Args;
                foreach (var arg in args)
                {

                    var method = JsonConvert.DeserializeObject<HitboxArg<object>>(arg, settings).Method;
                    switch (method)
                    {
                        case "chatMsg":
                            {

                                var chatmsgArg = JsonConvert.DeserializeObject<HitboxArg<HitboxchatMsg>>(arg, settings);
                                if (chatmsgArg != null && chatmsgArg.Params != null)
                                {
                                    // Messages flagged as from the owner are not forwarded to the
                                    // game.
                                    if (chatmsgArg.Params.isOwner == false)
                                    {
                                        await
                                            FPSManagerWrapper.NotifyIngameChatMessage(chatmsgArg.Params.text,
                                                                                  chatmsgArg.Params.name,
                                                                                  chatmsgArg.Params.channel,
                                                                                  chatmsgArg.Params.time);
                                    }
                                }
                            }
                            break;

                        case "loginMsg":
                            {

                                var chatmsgArg = JsonConvert.DeserializeObject<HitboxArg<HitboxLoginMsg>>(arg, settings);
                                if (chatmsgArg != null && chatmsgArg.Params != null)
                                {

                                    // Login counts as connected only when the reported name equals
                                    // the account name, compared exactly.
                                    var result = chatmsgArg.Params.name == _info.AccoutName;
                                    await SetIsConnected(result);
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog($"HitboxChatHelper ResolveMessage Ex:{ex}", true);
            }
        }

        /// <summary>
        ///  循环启动
        /// </summary>
        private async Task<bool> LoopStart(bool showConnecting = true)
        {
            // Reset so the next "1::" frame triggers a fresh join.
            isJoiningChannel = false;
            await SetIsConnecting(true, showConnecting);
            List<HitboxChatServerWrap> serverIP = null;
            // Retries every 100 ms until a non-empty server list arrives or Stop clears isStart;
            // the connecting notice is repeated on each pass.
            while (isStart && (serverIP == null || serverIP.Count == 0))
            {
                serverIP = await GetServerIP();
                await SetIsConnecting(true, showConnecting);
                await Task.Delay(100);
            }

            // Reached with an empty list only when the loop ended because isStart went false.
            if (serverIP == null || serverIP.Count == 0)
            {
                return false;
            }
            string websocketId = null;
            // Only the first server in the list is tried, including on every retry.
            while (isStart && string.IsNullOrEmpty(websocketId))
            {
                websocketId = await GetWebSocketId(serverIP[0].ServerIp);
                await SetIsConnecting(true, showConnecting);
                await Task.Delay(100);
            }

            //Id是空则错误
            if (string.IsNullOrEmpty(websocketId))
            {
                return false;
            }
            // The session id from the handshake is placed in the WebSocket path for that server.
            var websocketServer = $"wss://{serverIP[0].ServerIp}/socket.io/1/websocket/{websocketId}";
            try
            {
                // The old socket is detached before closing so its close event does not start
                // another reconnect loop.
                if (_ws != null)
                {
                    _ws.OnMessage -= _ws_OnMessage;
                    _ws.OnError -= _ws_OnError;
                    _ws.OnClose -= _ws_OnClose;
                    _ws.Close();
                }
                _ws = new WebSocketSharp.WebSocket(websocketServer);
                _ws.OnMessage += _ws_OnMessage;
                _ws.OnError += _ws_OnError;
                _ws.OnClose += _ws_OnClose;
                // Connect blocks, so it runs on a worker thread; true means it returned without
                // throwing.
                await Task.Run(() =>
                {
                    _ws.Connect();
                });
                return true;
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog(string.Format("Hitbox Chat Start Error: {0}", ex), true);
                await SetIsConnecting(false);
                return false;
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// With notify false only the property changes; true sends the connecting notice and false
        /// sends the disconnect notice.
        /// </summary>
        private async Task SetIsConnecting(bool isConnecting, bool notify = true)
        {
            IsConnecting = isConnecting;
            if (!notify)
                return;
            if (isConnecting)
                await FPSManagerWrapper.NotifyIngameChatConnecting();
            else
                await FPSManagerWrapper.NotifyInGameChatDisconnect();
        }

        private async Task SetIsConnected(bool isConnected, bool notify = true)
        {
            IsConnected = isConnected;
            if (!notify)
                return;
            if (isConnected)
                await FPSManagerWrapper.NotifyIngameChatConnected();
        }

        /// <summary>
        /// Returns true even when there is no socket, since the send is then skipped without an
        /// exception; only a thrown exception gives false.
        /// </summary>
        private async Task<bool> WebSocketSend(string data)
        {
            try
            {
                await Task.Run(() =>
                {
                    if (_ws != null)
                        _ws.Send(data);
                });
                return true;
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog(String.Format("hitbox chat websocket send err: {0}", ex), true);
                return false;
            }
        }

        /// <summary>
        /// 获取服务器ip
        /// </summary>
        private async Task<List<HitboxChatServerWrap>> GetServerIP()
        {
            // Returns null on a failed status, an empty body or any exception; LoopStart treats
            // null and an empty list alike and retries.
            string responseStr = null;
            try
            {
                var client = CreateHttpClient();
                var response = await client.GetAsync("https://api.hitbox.tv/chat/servers");
                client.Dispose();
                responseStr = await response.Content.ReadAsStringAsync();
                List<HitboxChatServerWrap> serverIP = null;
                if (response.IsSuccessStatusCode && !String.IsNullOrEmpty(responseStr))
                {
                    serverIP = JsonConvert.DeserializeObject<List<HitboxChatServerWrap>>(responseStr);
                }
                return serverIP;
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog($"GetServerIP  Error: {ex},ResponseStr: {responseStr}", true);
                return null;
            }
        }

        /// <summary>
        /// 获取websocket id
        /// </summary>
        private async Task<string> GetWebSocketId(string serverIp)
        {
            try
            {
                var client = CreateHttpClient();
                // The Socket.IO handshake answers with colon-separated fields, the first of which
                // is the session id.
                var response = await client.GetAsync($"http://{serverIp}/socket.io/1/");
                client.Dispose();
                var result = await response.Content.ReadAsStringAsync();
                // With no colon, IndexOf gives -1, Substring throws, and the catch returns null,
                // so LoopStart retries.
                var index = result.IndexOf(":");
                return result.Substring(0, index);
            }
            catch (Exception ex)
            {
                SingletonBase<FPSService>.Instance.PrintLog("GetWebSocketId " + ex, true);
                return null;
            }
        }

        /// <summary>
        /// A new client is created per request and disposed by the caller; responses compressed
        /// with gzip or deflate are decompressed by the handler.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient(new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            });
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            return httpClient;
        }
        #endregion

    }
}
