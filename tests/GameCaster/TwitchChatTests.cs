/*
 * Runs the Twitch chat service against a local TcpListener acting as the IRC server, to check the
 * lines it sends and how it parses the lines it receives. InitChat goes through XSplitService with
 * the listener's address and port. The test then reads the login, sends a welcome, and checks the
 * join, an incoming message, a special-user notice and an outgoing message. Connection and chat
 * events come back through Callback, queued for the test thread to take in order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;
using Xunit;

namespace MelraZo.Tests.GameCaster
{
    [Collection("GameCaster")]
    public class TwitchChatTests
    {
        private class Callback : IXSplitServicesChatCallback
        {
            /// <summary>
            /// Events arrive on the service's threads, and the blocking queue lets the test wait
            /// for each one in turn.
            /// </summary>
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
            public void OnConnEvent(string Event, string Code, string Address) { Events.Add(Event + " " + Code); }
            public void OnCommEvent(string Event, string Data, string Sender, string Target) { Events.Add(Event + " " + Data + " " + Sender + " " + Target); }
            public void OnRawCommEvent(string Data) { }
        }

        private static string Next(BlockingCollection<string> events)
        {
            string item;
            // Waits up to 5 s, so a missing event fails the test instead of hanging it.
            Assert.True(events.TryTake(out item, 5000), "nothing arrived");
            return item;
        }

        [Fact]
        public void ChatStartedThroughTheServiceJoinsTheChannelAndRelaysMessages()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                var callback = new Callback();
                var input = new XSplitServicesQuery();
                input["username"] = "caster";
                input["password"] = "";
                input["access_token"] = "tok";
                // An empty channel makes the service join the user's own channel, #caster.
                input["channel"] = "";
                input["address"] = "127.0.0.1";
                input["port"] = ((IPEndPoint)server.LocalEndpoint).Port.ToString();
                input.set_Interface("callback", callback);
                var results = new XSplitServicesQuery();

                // The accept is started before InitChat, so the service's connection is caught
                // whichever side is first.
                var accept = server.AcceptTcpClientAsync();
                new global::Twitch.XSplitService().CallServiceMethod("twitch", "InitChat", input, results, 0);
                Assert.True(accept.Wait(5000));
                var chat = (IXSplitServicesQuery)results.get_Interface("chat");

                using (var connection = accept.Result)
                using (var reader = new StreamReader(connection.GetStream()))
                using (var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    Assert.Equal("connect init", Next(callback.Events));
                    Assert.Equal("PASS oauth:tok", reader.ReadLine());
                    Assert.Equal("NICK caster", reader.ReadLine());
                    // A third login line follows NICK; it is read but not checked.
                    reader.ReadLine();
                    // 001 is the IRC welcome, and only after it does the service report connected
                    // and send JOIN.
                    writer.WriteLine(":tmi.example 001 caster :Welcome");
                    Assert.Equal("connect connected", Next(callback.Events));
                    Assert.Equal("JOIN #caster", reader.ReadLine());

                    writer.WriteLine(":bob!bob@bob.example PRIVMSG #caster :hello there");
                    Assert.Equal("message hello there bob #caster", Next(callback.Events));

                    // A jtv PRIVMSG starting with SPECIALUSER becomes a specialuser event, with
                    // the status as data and the named user as sender.
                    writer.WriteLine(":jtv!jtv@jtv.example PRIVMSG caster :SPECIALUSER bob subscriber");
                    Assert.Equal("specialuser subscriber bob caster", Next(callback.Events));

                    // An outgoing message goes to the joined channel as a PRIVMSG line.
                    chat.SendCommEvent("message", "hi bob", "");
                    Assert.Equal("PRIVMSG #caster :hi bob", reader.ReadLine());
                    chat.SendCommEvent("quit", "bye", "");
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
