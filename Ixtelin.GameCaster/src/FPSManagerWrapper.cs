/*
 * Runs a named-pipe server that overlay processes connect to, and the two sides exchange
 * newline-terminated JSON messages. Start cancels any previous run. AcceptLoop then keeps one
 * waiting server instance at a time and hands each connected pipe to its own ReadLoop task. Each
 * ReadLoop adds a writer to the shared clients list, passes each parsed command to
 * CommandReceived, and writes any non-null answer back on the same pipe. NotifyInGameAsync takes a
 * snapshot of that list and writes to every writer in it.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster
{
    /// <summary>
    /// Link to the in-game overlays: a named pipe each overlay connects to. A message is one line of
    /// JSON {Pid, Type, Data}. Commands from an overlay are handed to CommandReceived and its answer
    /// goes back to that overlay under the same Type; notices go to every connected overlay.
    /// </summary>
    public static class FPSManagerWrapper
    {
        /// <summary>
        /// Every server instance is created under this one name, so the OS gives each new
        /// connection to whichever instance is waiting.
        /// </summary>
        public const string PipeName = "Ixtelin.GameCaster.InGame";

        /// <summary>
        /// This is the shape of every message in both directions. Data stays object, so an incoming
        /// payload arrives as whatever the JSON helper produced, and ReadLoop turns it back into
        /// text.
        /// </summary>
        public class InGameMessage
        {
            public int Pid { get; set; }
            public string Type { get; set; }
            public object Data { get; set; }
        }

        /// <summary>
        /// (sender pid, command, JSON payload) → the answer to send back, or null for none.
        /// </summary>
        public static Func<int, string, string, Task<object>> CommandReceived { get; set; }

        /// <summary>
        /// Holds one writer per connected overlay. Every access locks the list itself, because
        /// ReadLoop tasks add and remove entries while Stop and NotifyInGameAsync clear or read it
        /// from other threads.
        /// </summary>
        private static readonly List<StreamWriter> clients = new List<StreamWriter>();
        /// <summary>
        /// Null while stopped. Its token is shared by the accept loop and every read loop of one
        /// run.
        /// </summary>
        private static CancellationTokenSource cancellation;

        public static void Start()
        {
            // Stopping first makes Start safe to repeat: the old loops see their token cancelled
            // and the old clients are closed before the new run begins.
            Stop();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(() => AcceptLoop(token));
        }

        public static void Stop()
        {
            // Cancelling only stops the loops at their next token check. A connection wait already
            // pending keeps waiting, since the token is not passed to it.
            cancellation?.Cancel();
            cancellation = null;
            lock (clients)
            {
                foreach (var client in clients)
                {
                    // Disposing the stream makes a pending read in the matching ReadLoop end or
                    // throw, so that loop runs its own cleanup. Errors from a stream that is
                    // already closed are ignored.
                    try { client.BaseStream.Dispose(); } catch (Exception) { }
                }
                clients.Clear();
            }
        }

        private static async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                NamedPipeServerStream server = null;
                try
                {
                    // MaxAllowedServerInstances lets many overlays stay connected at once. A fresh
                    // instance is needed for every connection because each connected one is handed
                    // off to ReadLoop.
                    server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await Task.Factory.FromAsync(server.BeginWaitForConnection, server.EndWaitForConnection, null);
                    var connected = server;
                    // Clearing server hands ownership to ReadLoop, so the catch below can't
                    // dispose a pipe that is in use.
                    server = null;
                    // Not awaited, so the loop goes straight back to waiting for the next overlay.
                    var _ = Task.Run(() => ReadLoop(connected, token));
                }
                catch (Exception ex)
                {
                    server?.Dispose();
                    SingletonBase<FPSService>.Instance.PrintLog($"FPSManagerWrapper accept Ex:{ex.Message}");
                    // The pause keeps repeated failures from spinning the loop.
                    await Task.Delay(1000);
                }
            }
        }

        private static async Task ReadLoop(NamedPipeServerStream pipe, CancellationToken token)
        {
            // No byte-order mark, so each write is a bare JSON line. AutoFlush sends every line
            // out at once.
            var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
            lock (clients)
            {
                clients.Add(writer);
            }
            try
            {
                using (var reader = new StreamReader(pipe, Encoding.UTF8))
                {
                    string line;
                    // The token is checked only between lines. A null line means the overlay
                    // closed its end.
                    while (!token.IsCancellationRequested && (line = await reader.ReadLineAsync()) != null)
                    {
                        var message = JsonHelper.JsonDeserialize<InGameMessage>(line);
                        if (message == null || string.IsNullOrEmpty(message.Type) || CommandReceived == null)
                        {
                            continue;
                        }
                        // A string payload passes through as is, and any other value is serialized
                        // back to JSON text, so handlers get text or null.
                        var data = message.Data == null ? null : (message.Data is string ? (string)message.Data : JsonHelper.JsonSerialize(message.Data));
                        // Commands on one pipe are handled one at a time: the next line is not
                        // read until this answer is written.
                        var answer = await CommandReceived(message.Pid, message.Type, data);
                        if (answer != null)
                        {
                            await WriteAsync(writer, new InGameMessage { Pid = message.Pid, Type = message.Type, Data = answer });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any step in the loop ends this overlay's connection instead of
                // skipping the line.
                SingletonBase<FPSService>.Instance.PrintLog($"FPSManagerWrapper read Ex:{ex.Message}");
            }
            finally
            {
                lock (clients)
                {
                    // The writer is removed before the pipe is disposed, so a notice that starts
                    // later no longer targets this pipe.
                    clients.Remove(writer);
                }
                pipe.Dispose();
            }
        }

        private static async Task WriteAsync(StreamWriter writer, InGameMessage message)
        {
            var line = JsonHelper.JsonSerialize(message);
            try
            {
                await writer.WriteLineAsync(line);
            }
            catch (Exception ex)
            {
                // Write failures are logged and swallowed, so one broken overlay does not fail a
                // notice for the others.
                SingletonBase<FPSService>.Instance.PrintLog($"FPSManagerWrapper write Ex:{ex.Message}");
            }
        }

        /// <summary>
        /// Sends a notice of the given type to every connected overlay.
        /// </summary>
        public static Task NotifyInGameAsync(string type, object data)
        {
            StreamWriter[] targets;
            lock (clients)
            {
                // Snapshot under the lock, then write outside it, so slow writes don't hold up
                // connects and disconnects.
                targets = clients.ToArray();
            }
            // Notices carry this process's id, while answers echo the Pid the overlay sent.
            var message = new InGameMessage { Pid = System.Diagnostics.Process.GetCurrentProcess().Id, Type = type, Data = data };
            var tasks = new List<Task>();
            foreach (var writer in targets)
            {
                tasks.Add(WriteAsync(writer, message));
            }
            // With no clients, WhenAll over the empty list completes at once.
            return Task.WhenAll(tasks);
        }

        public static Task NotifyIngameChatConnecting()
        {
            return NotifyInGameAsync("ChatConnecting", null);
        }

        public static Task NotifyIngameChatConnected()
        {
            return NotifyInGameAsync("ChatConnected", null);
        }

        public static Task NotifyInGameChatDisconnect()
        {
            return NotifyInGameAsync("ChatDisconnect", null);
        }

        public static Task NotifyIngameChatJoin(string user, string channel)
        {
            return NotifyInGameAsync("ChatJoin", new { User = user, Channel = channel });
        }

        public static Task NotifyIngameChatUserList(string users, string channel)
        {
            return NotifyInGameAsync("ChatUserList", new { Users = users, Channel = channel });
        }

        public static Task NotifyIngameChatMessage(string message, string user, string channel, string time = null)
        {
            return NotifyInGameAsync("ChatMessage", new { Message = message, User = user, Channel = channel, Time = time });
        }
    }
}
