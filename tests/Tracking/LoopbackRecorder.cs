/*
 * Records HTTP requests sent to a local port, and deploys and runs the built programs that send
 * them. A recorder picks a free loopback port, listens on it, and answers each request on a
 * background loop with a set status and body. Tests point a program at it by rewriting the .config
 * in CopyOutput, run it with Run, and then read Requests. Disposing closes the listener, which
 * ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace MelraZo.Tests.Tracking
{
    /// <summary>Records what the programs send to a port on this machine, and runs their exes.</summary>
    internal sealed class LoopbackRecorder : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Each entry is "METHOD path-and-query Authorization body"; a request without that header
        /// leaves an empty field between two spaces.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// Raw request bodies, kept at the same index as their Requests entry.
        /// </summary>
        public readonly List<byte[]> Bodies = new List<byte[]>();
        public string ResponseBody = "";
        /// <summary>
        /// When set, builds the reply from "METHOD path-and-query" in place of ResponseBody.
        /// </summary>
        public Func<string, string> Respond;
        public int StatusCode = 200;
        public readonly int Port;

        /// <summary>Listens on a free port of this machine.</summary>
        public LoopbackRecorder()
        {
            // Port 0 lets the system pick a free port, which is read, released and then claimed by
            // the HTTP listener.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            Task.Run(() => Loop());
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, which ends the loop.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                var content = new MemoryStream();
                context.Request.InputStream.CopyTo(content);
                string body = System.Text.Encoding.UTF8.GetString(content.ToArray());
                string request = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery;
                // Both lists are filled under one lock so that their entries stay in step.
                lock (Requests)
                {
                    Requests.Add(request + " " + context.Request.Headers["Authorization"] + " " + body);
                    Bodies.Add(content.ToArray());
                }
                context.Response.StatusCode = StatusCode;
                byte[] response = System.Text.Encoding.UTF8.GetBytes(Respond != null ? Respond(request) : ResponseBody);
                context.Response.OutputStream.Write(response, 0, response.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static string ProjectOutput(string folder)
        {
            // Goes three levels up from the test assembly's folder; for example
            // root/tests/bin/Debug gives root, and then root/folder/bin/Debug.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LoopbackRecorder).Assembly.Location), "..", "..", ".."));
            return Path.Combine(root, folder, "bin", "Debug");
        }

        public static void Run(string exe, string args, string workingDirectory)
        {
            // Under Mono the exe is run through the mono command, with its path quoted as the
            // first argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + args : args)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(info))
            {
                // Standard output is drained before waiting, so the child cannot block on a full
                // pipe; the wait then gives up after 30 seconds.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit(30000);
            }
        }

        /// <summary>Copies a program's build output to a folder of its own, its .config pointing the given ports here.</summary>
        public static string CopyOutput(string folder, string pattern, params KeyValuePair<int, LoopbackRecorder>[] ports)
        {
            string dir = Path.Combine(Path.GetTempPath(), "melrazo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(ProjectOutput(folder), pattern))
            {
                string copy = Path.Combine(dir, Path.GetFileName(file));
                File.Copy(file, copy);
                if (copy.EndsWith(".config"))
                {
                    string text = File.ReadAllText(copy);
                    foreach (var port in ports)
                        text = text.Replace("127.0.0.1:" + port.Key, "127.0.0.1:" + port.Value.Port);
                    File.WriteAllText(copy, text);
                }
            }
            return dir;
        }

        public static KeyValuePair<int, LoopbackRecorder> For(int configuredPort, LoopbackRecorder recorder)
        {
            // Pairs the port written in a program's .config with the recorder that should take its
            // requests.
            return new KeyValuePair<int, LoopbackRecorder>(configuredPort, recorder);
        }
    }
}
