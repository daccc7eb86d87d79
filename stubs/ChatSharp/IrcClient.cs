// Small replacement for ChatSharp (open-source IRC client library, not served by the registry), written
// from the calls the Twitch chat plugin makes: an IRC client over a TCP socket to the server it is given
// ("host:port"). It registers with PASS/NICK/USER, answers PING, and raises events for the lines it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ChatSharp.Events;

namespace ChatSharp
{
    public class IrcUser
    {
        public IrcUser(string nick, string user)
        {
            Nick = nick;
            User = user;
        }

        public IrcUser(string nick, string user, string password) : this(nick, user)
        {
            Password = password;
        }

        /// <summary>Reads a message prefix "nick!user@host" (or a server name).</summary>
        public IrcUser(string prefix)
        {
            var nick = prefix ?? string.Empty;
            var user = string.Empty;
            var bang = nick.IndexOf('!');
            if (bang >= 0)
            {
                user = nick.Substring(bang + 1);
                nick = nick.Substring(0, bang);
                var at = user.IndexOf('@');
                if (at >= 0)
                {
                    user = user.Substring(0, at);
                }
            }
            Nick = nick;
            User = user;
        }

        public string Nick { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }

    public class IrcChannel
    {
        public IrcChannel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ChannelCollection : IEnumerable<IrcChannel>
    {
        private readonly IrcClient _client;
        private readonly List<IrcChannel> _channels = new List<IrcChannel>();

        internal ChannelCollection(IrcClient client)
        {
            _client = client;
        }

        public void Join(string name)
        {
            _client.JoinChannel(name);
        }

        public IrcChannel this[string name]
        {
            get
            {
                lock (_channels) { return _channels.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
            }
        }

        internal IrcChannel GetOrAdd(string name)
        {
            lock (_channels)
            {
                var channel = _channels.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                if (channel == null)
                {
                    channel = new IrcChannel(name);
                    _channels.Add(channel);
                }
                return channel;
            }
        }

        internal void Remove(string name)
        {
            lock (_channels) { _channels.RemoveAll(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<IrcChannel> GetEnumerator()
        {
            lock (_channels) { return _channels.ToList().GetEnumerator(); }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PrivateMessage
    {
        public IrcUser User { get; set; }
        public string Message { get; set; }
        /// <summary>The target the message was sent to (a channel, or this client's nick).</summary>
        public string Source { get; set; }
        public bool IsChannelMessage { get; set; }
    }

    public class IrcClient
    {
        private TcpClient _tcp;
        private StreamWriter _writer;
        private readonly object _writeLock = new object();

        /// <summary>
        /// The useSSL argument is ignored in this stub. ChatSharp opens an SSL stream when it is
        /// true, but ConnectAsync here always talks over the plain TCP stream.
        /// </summary>
        public IrcClient(string serverAddress, IrcUser user, bool useSSL = false)
        {
            ServerAddress = serverAddress;
            User = user;
            Channels = new ChannelCollection(this);
        }

        /// <summary>"host:port"; the port defaults to 6667.</summary>
        public string ServerAddress { get; set; }
        public IrcUser User { get; set; }
        public ChannelCollection Channels { get; private set; }

        public event EventHandler<EventArgs> ConnectionComplete;
        public event EventHandler<SocketErrorEventArgs> NetworkError;
        public event EventHandler<RawMessageEventArgs> RawMessageReceived;
        public event EventHandler<UserListEventArgs> UserListPart;
        public event EventHandler<ChannelUserEventArgs> UserJoinedChannel;
        public event EventHandler<ChannelUserEventArgs> UserPartedChannel;
        public event EventHandler<ChannelUserEventArgs> UserQuit;
        public event EventHandler<KickEventArgs> UserKicked;
        public event EventHandler<ModeChangeEventArgs> ModeChanged;
        public event EventHandler<PrivateMessageEventArgs> ChannelMessageReceived;
        public event EventHandler<PrivateMessageEventArgs> UserMessageReceived;

        /// <summary>
        /// Starts connecting; a failure later on is raised as NetworkError. An address that can't be
        /// read throws here.
        /// </summary>
        public void ConnectAsync()
        {
            var parts = ServerAddress.Split(':');
            var host = parts[0];
            var port = parts.Length > 1 ? int.Parse(parts[1]) : 6667;
            var tcp = new TcpClient();
            _tcp = tcp;
            tcp.BeginConnect(host, port, ar =>
            {
                try
                {
                    tcp.EndConnect(ar);
                    Stream stream = tcp.GetStream();
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    if (!string.IsNullOrEmpty(User.Password))
                    {
                        SendRawMessage("PASS {0}", User.Password);
                    }
                    SendRawMessage("NICK {0}", User.Nick);
                    SendRawMessage("USER {0} 0 * :{1}", User.User, User.Nick);
                    Task.Run(() => ReadLoop(tcp, stream));
                }
                catch (SocketException ex)
                {
                    NetworkError?.Invoke(this, new SocketErrorEventArgs(ex.SocketErrorCode));
                }
                catch (Exception)
                {
                    NetworkError?.Invoke(this, new SocketErrorEventArgs(SocketError.SocketError));
                }
            }, null);
        }

        private void ReadLoop(TcpClient tcp, Stream stream)
        {
            try
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        HandleLine(line);
                    }
                }
            }
            catch (IOException ex) when (ex.InnerException is SocketException)
            {
                NetworkError?.Invoke(this, new SocketErrorEventArgs(((SocketException)ex.InnerException).SocketErrorCode));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Handles one line from the server.</summary>
        internal void HandleLine(string line)
        {
            RawMessageReceived?.Invoke(this, new RawMessageEventArgs(line));

            string prefix = null;
            var rest = line;
            if (rest.StartsWith(":"))
            {
                var space = rest.IndexOf(' ');
                if (space < 0) return;
                prefix = rest.Substring(1, space - 1);
                rest = rest.Substring(space + 1);
            }
            string trailing = null;
            var colon = rest.IndexOf(" :", StringComparison.Ordinal);
            if (colon >= 0)
            {
                trailing = rest.Substring(colon + 2);
                rest = rest.Substring(0, colon);
            }
            var args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) return;
            var command = args[0].ToUpperInvariant();
            var from = new IrcUser(prefix);

            switch (command)
            {
                case "PING":
                    SendRawMessage("PONG :{0}", trailing ?? (args.Length > 1 ? args[1] : string.Empty));
                    break;
                case "001":
                    ConnectionComplete?.Invoke(this, EventArgs.Empty);
                    break;
                case "353":
                    if (args.Length > 0)
                    {
                        var channelName = args[args.Length - 1];
                        UserListPart?.Invoke(this, new UserListEventArgs(Channels.GetOrAdd(channelName), trailing ?? string.Empty));
                    }
                    break;
                case "JOIN":
                    {
                        var channelName = args.Length > 1 ? args[1] : trailing;
                        var channel = Channels.GetOrAdd(channelName);
                        if (!string.Equals(from.Nick, User.Nick, StringComparison.OrdinalIgnoreCase))
                        {
                            UserJoinedChannel?.Invoke(this, new ChannelUserEventArgs(channel, from));
                        }
                        break;
                    }
                case "PART":
                    {
                        var channelName = args.Length > 1 ? args[1] : trailing;
                        var channel = Channels[channelName] ?? new IrcChannel(channelName);
                        if (string.Equals(from.Nick, User.Nick, StringComparison.OrdinalIgnoreCase))
                        {
                            Channels.Remove(channelName);
                        }
                        else
                        {
                            UserPartedChannel?.Invoke(this, new ChannelUserEventArgs(channel, from));
                        }
                        break;
                    }
                case "QUIT":
                    foreach (var channel in Channels)
                    {
                        UserQuit?.Invoke(this, new ChannelUserEventArgs(channel, from));
                    }
                    break;
                case "KICK":
                    if (args.Length > 2)
                    {
                        UserKicked?.Invoke(this, new KickEventArgs(Channels.GetOrAdd(args[1]), new IrcUser(args[2], args[2]), trailing));
                    }
                    break;
                case "MODE":
                    if (args.Length > 2)
                    {
                        ModeChanged?.Invoke(this, new ModeChangeEventArgs(args[1], from, string.Join(" ", args.Skip(2))));
                    }
                    break;
                case "PRIVMSG":
                    if (args.Length > 1)
                    {
                        var message = new PrivateMessage { User = from, Message = trailing ?? string.Empty, Source = args[1], IsChannelMessage = args[1].StartsWith("#") };
                        if (message.IsChannelMessage)
                        {
                            ChannelMessageReceived?.Invoke(this, new PrivateMessageEventArgs(message));
                        }
                        else
                        {
                            UserMessageReceived?.Invoke(this, new PrivateMessageEventArgs(message));
                        }
                    }
                    break;
            }
        }

        public void SendRawMessage(string message, params object[] format)
        {
            var line = format == null || format.Length == 0 ? message : string.Format(message, format);
            var writer = _writer;
            if (writer == null)
            {
                throw new InvalidOperationException("Not connected.");
            }
            lock (_writeLock)
            {
                writer.WriteLine(line);
            }
        }

        public void SendMessage(string message, params string[] destinations)
        {
            SendRawMessage("PRIVMSG {0} :{1}", string.Join(",", destinations), message);
        }

        public void JoinChannel(string channel)
        {
            SendRawMessage("JOIN {0}", channel);
        }

        public void PartChannel(string channel)
        {
            SendRawMessage("PART {0}", channel);
        }

        public void Quit(string reason = null)
        {
            try
            {
                SendRawMessage(string.IsNullOrEmpty(reason) ? "QUIT" : "QUIT :" + reason);
            }
            finally
            {
                _tcp?.Close();
                _tcp = null;
                _writer = null;
            }
        }
    }
}

namespace ChatSharp.Events
{
    public class SocketErrorEventArgs : EventArgs
    {
        public SocketErrorEventArgs(SocketError socketError) { SocketError = socketError; }
        public SocketError SocketError { get; set; }
    }

    public class RawMessageEventArgs : EventArgs
    {
        public RawMessageEventArgs(string message) { Message = message; }
        public string Message { get; set; }
    }

    /// <summary>One part of a channel's user list (a 353 reply): the names as sent.</summary>
    public class UserListEventArgs : EventArgs
    {
        public UserListEventArgs(IrcChannel channel, string rawList) { Channel = channel; RawList = rawList; }
        public IrcChannel Channel { get; set; }
        public string RawList { get; set; }
    }

    public class ChannelUserEventArgs : EventArgs
    {
        public ChannelUserEventArgs(IrcChannel channel, IrcUser user) { Channel = channel; User = user; }
        public IrcChannel Channel { get; set; }
        public IrcUser User { get; set; }
    }

    public class KickEventArgs : EventArgs
    {
        public KickEventArgs(IrcChannel channel, IrcUser kicked, string reason) { Channel = channel; Kicked = kicked; Reason = reason; }
        public IrcChannel Channel { get; set; }
        public IrcUser Kicked { get; set; }
        public string Reason { get; set; }
    }

    public class ModeChangeEventArgs : EventArgs
    {
        public ModeChangeEventArgs(string target, IrcUser user, string change) { Target = target; User = user; Change = change; }
        public string Target { get; set; }
        public IrcUser User { get; set; }
        public string Change { get; set; }
    }

    public class PrivateMessageEventArgs : EventArgs
    {
        public PrivateMessageEventArgs(PrivateMessage message) { PrivateMessage = message; }
        public PrivateMessage PrivateMessage { get; set; }
    }
}
