/*
 * Bridges an IRC chat connection, made through ChatSharp, to an XSplit chat callback. The
 * constructor normalizes server, port and channel, builds the client and wires IRC events to
 * Callback as named comm or connection events, so Callback must be set before Start runs or any
 * event fires. Start then walks candidate addresses and ports until a connect call returns without
 * throwing. SendCommEvent and SendRawCommEvent turn host requests into IRC commands. The
 * Connecting flag is shared: Start's loop runs while it is set, and a "quit" request clears it.
 */
using System;
using System.Linq;
using XSplitServicesFrameworkLib;
using ChatSharp;
using ChatSharp.Events;

namespace Twitch
{
    public class TwitchChat : IXSplitServicesQuery
    {
        public IXSplitServicesChatCallback Callback { get; set; } //The private callback of the XSplit service, used by the XSplit host
        public String DefaultChannel { get; set; } //Channel we're connecting to

        /// <summary>
        /// Created once in the constructor; Start only changes its ServerAddress between attempts.
        /// </summary>
        IrcClient client;
        /// <summary>
        /// True while Start is still trying to connect; cleared by a connect call that does not
        /// throw, or by a "quit" request.
        /// </summary>
        bool Connecting = false;
        /// <summary>
        /// Set for any custom address other than "groupchat"; Start then retries that one address
        /// without rotating addresses or ports.
        /// </summary>
        bool SingleAddress = false;
        /// <summary>
        /// Set by the address "groupchat"; Start then rotates through the group address list
        /// instead of the chat list.
        /// </summary>
        bool GroupChat = false;

        public TwitchChat(String username, String password, String channel, String address, String port)
        {
            // An empty address falls back to the default host, which still gets rotation in Start
            // because SingleAddress stays false.
            if (address == String.Empty)
            {
                address = "irc.twitch.tv";
            }
            else if (address.Equals("groupchat"))
            {
                GroupChat = true;
            }
            else
            {
                SingleAddress = true;
            }
            // Start later reads this port back out of ServerAddress as the first port to try.
            if (port == String.Empty)
            {
                port = "6667";
            }
            // ServerAddress has the form "host:port", e.g. "irc.twitch.tv:6667" for empty address
            // and port; Start splits it on ':' to recover the port.
            client = new IrcClient(address + ":" + port, new IrcUser(username, username, password), false);

            // With no channel, the user's own channel is used, so username "bob" gives "#bob".
            if(channel == string.Empty)
            {
                channel = username;
            }
            if(!channel.StartsWith("#"))
            {
                channel = "#" + channel;
            }
            DefaultChannel = channel;

            // Reports the connection, then joins the default channel once the server completes
            // registration.
            client.ConnectionComplete += (s, e) => {
                Callback.OnConnEvent("connect", "connected", client.ServerAddress);
                if (DefaultChannel != string.Empty) {
                    client.Channels.Join(DefaultChannel); //to stop twitch from giving you 10 into rate limits, join the default channel
                }
            };
            client.NetworkError += (s, e) => {
                Callback.OnConnEvent("socket", "error: " + e.SocketError, client.ServerAddress);
            };
            // Every raw line is forwarded unparsed, in addition to the parsed events below.
            client.RawMessageReceived += (s, e) => {
                Callback.OnRawCommEvent(e.Message);
            };
            client.UserListPart += (s, e) => {
                Callback.OnCommEvent("names", e.RawList, "", e.Channel.Name);
            };
            client.UserJoinedChannel += (s, e) => {
                Callback.OnCommEvent("join", "", e.User.Nick, e.Channel.Name);
            };
            client.UserPartedChannel += (s, e) => {
                Callback.OnCommEvent("part", "", e.User.Nick, e.Channel.Name);
            };
            client.UserQuit += (s, e) => {
                Callback.OnCommEvent("quit", "", e.User.Nick, e.Channel.Name);
            };
            client.UserKicked += (s, e) => {
                Callback.OnCommEvent("kick", e.Reason, e.Kicked.Nick, e.Channel.Name);
            };
            client.ModeChanged += (s, e) => {
                Callback.OnCommEvent("mode", e.Change, e.User.Nick, e.Target);
            };
            client.ChannelMessageReceived += (s, e) => {
                Callback.OnCommEvent("message", e.PrivateMessage.Message, e.PrivateMessage.User.Nick, e.PrivateMessage.Source);
            };
            // Other private messages are dropped; only "jtv" notices containing SPECIALUSER reach
            // the host.
            client.UserMessageReceived += (s, e) => { //twitch does this
                if (e.PrivateMessage.User.Nick == "jtv" && e.PrivateMessage.Message.Contains("SPECIALUSER"))
                {
                    // "SPECIALUSER <nick> <type>": the type goes out as the data, the nick as the sender.
                    string[] splits = e.PrivateMessage.Message.Split(new char[] { ' ' }); //0 = "SPECIALUSER", 1 = nick, 2 = subscriber/whatever
                    Callback.OnCommEvent("specialuser", splits[2], splits[1], e.PrivateMessage.Source);
                }
            };
        }

        /// <summary>
        /// Runs on the calling thread until a connect call returns without throwing or a "quit"
        /// clears Connecting, reporting each failed attempt to the host.
        /// </summary>
        public void Start()
        {
            // Sent before any attempt, so the host sees the connection starting even if every
            // attempt fails.
            Callback.OnConnEvent("connect", "init", client.ServerAddress);
            Connecting = true;

            string[] chatIPs = new string[]{
                "irc.twitch.tv", 
                "199.9.249.252", 
                "199.9.249.253", 
                "199.9.250.229", 
                "199.9.250.239", 
                "199.9.252.120", 
                "199.9.252.28",
                "199.9.253.165"
            };
            string[] groupIPs = new string[]
            {
                "199.9.232.232", 
                "199.9.248.248"
            };
            // The fixed addresses above are used only when the "TwitchChatServer" setting says
            // "twitch"; otherwise the setting's comma-separated servers are tried (this machine when
            // it is not set).
            string chatServer = System.Configuration.ConfigurationManager.AppSettings["TwitchChatServer"] ?? "127.0.0.1";
            // When the setting is anything but "twitch", both lists become the same configured
            // list, so GroupChat makes no difference; "a,b" gives ["a", "b"] for both.
            if (chatServer != "twitch")
            {
                chatIPs = groupIPs = chatServer.Split(',');
            }
            // The first port is the one given to the constructor (6667 by default), then 443 and
            // 80.
            string[] ports = new string[]{ //alternative ports to try in case normal port doesn't work
                client.ServerAddress.Split(':')[1],
                "443",
                "80"
            };
            // Only ever grows; the modulo below wraps it, so the address list is retried in a
            // cycle.
            int ipPos = 0;
            while (Connecting)
            {
                // A custom address is retried as is, with no port or address change, until a
                // connect call succeeds.
                if (SingleAddress)
                {
                    try
                    {
                        client.ConnectAsync();
                        Connecting = false;
                    }
                    catch (Exception ex)
                    {
                        Callback.OnConnEvent("connect", "error: " + ex.Message, client.ServerAddress);
                    }
                }
                else
                {
                    // Tries each port on one address in order, stopping at the first call that
                    // does not throw. With the list "a,b" and the default port the order is
                    // a:6667, a:443, a:80, b:6667, b:443, and so on.
                    for(int i = 0; (i < ports.Length) && Connecting; i++) //probably more efficient to keep outer ports
                    {
                        try
                        {
                            if (GroupChat)
                            {
                                client.ServerAddress = String.Format("{0}:{1}", groupIPs[ipPos % groupIPs.Length], ports[i]);
                            }
                            else
                            {
                                client.ServerAddress = String.Format("{0}:{1}", chatIPs[ipPos % chatIPs.Length], ports[i]);
                            }
                            // ServerAddress is overwritten before each attempt, so after success
                            // it holds the address that worked, which ConnectionComplete then
                            // reports.
                            client.ConnectAsync(); //keep outer server address for clarity
                            Connecting = false;
                        }
                        catch (Exception ex)
                        {
                            // The error is reported with the address that was just tried.
                            Callback.OnConnEvent("connect", "error: " + ex.Message, client.ServerAddress);
                        }
                    }
                    ipPos++;
                }
                
            }
        }

        /// <summary>
        /// Maps a host event name to an IRC action on Target; event names not listed below are
        /// ignored.
        /// </summary>
        public void SendCommEvent(string Event, string Data, string Target)
        {
            // An empty target means the default channel, and a bare name gets a '#', so "bob"
            // becomes "#bob".
            if (Target == String.Empty)
            {
                Target = DefaultChannel;
            }
            if (!Target.StartsWith("#"))
            {
                Target = "#" + Target;
            }
            switch (Event)
            {
                case "message":
                    client.SendMessage(Data, Target);
                    break;
                case "who":
                    client.SendRawMessage("WHO {0}", Target);
                    break;
                case "join":
                    client.JoinChannel(Target);
                    break;
                case "part":
                    client.PartChannel(Target);
                    break;
                // Timeout and ban go out as chat commands inside an ordinary channel message, with
                // Data as the command's arguments.
                case "timeout":
                    client.SendRawMessage("PRIVMSG {0} :.timeout {1}", Target, Data);
                    break;
                case "ban":
                    client.SendRawMessage("PRIVMSG {0} :.ban {1}", Target, Data);
                    break;
                // Clearing Connecting first stops a Start loop that is still retrying.
                case "quit":
                    Connecting = false;
                    client.Quit(Data);
                    break;
            }
        }

        /// <summary>
        /// Sends Data unchanged as one raw IRC line, without the target normalization SendCommEvent
        /// applies.
        /// </summary>
        public void SendRawCommEvent(string Data)
        {
            client.SendRawMessage(Data);
        }
        
        #region IXSplitServicesQuery
        public void QueryAsync(string serviceName, string methodName, IXSplitServicesCallback pCB, string Cookie)
        {
            throw new NotImplementedException();
        }

        public XSplitServicesQuery QuerySync(string serviceName, string methodName)
        {
            throw new NotImplementedException();
        }

        public object get_Interface(string Name)
        {
            throw new NotImplementedException();
        }

        public string get_Property(string Name)
        {
            throw new NotImplementedException();
        }

        public int get_Property32(string Name)
        {
            throw new NotImplementedException();
        }

        public long get_Property64(string Name)
        {
            throw new NotImplementedException();
        }

        public uint get_PropertyU32(string Name)
        {
            throw new NotImplementedException();
        }

        public ulong get_PropertyU64(string Name)
        {
            throw new NotImplementedException();
        }

        public void set_Interface(string Name, object Value)
        {
            throw new NotImplementedException();
        }

        public void set_Property(string Name, string Value)
        {
            throw new NotImplementedException();
        }

        public void set_Property32(string Name, int pVal)
        {
            throw new NotImplementedException();
        }

        public void set_Property64(string Name, long pVal)
        {
            throw new NotImplementedException();
        }

        public void set_PropertyU32(string Name, uint pVal)
        {
            throw new NotImplementedException();
        }

        public void set_PropertyU64(string Name, ulong pVal)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
