/*
 * Test doubles shared by the GameCaster tests. An activation service returns default answers. A
 * config manager hands out a preset config and records each save. PlatformLoopback redirects the
 * Hitbox and Twitch API hosts to an HttpListener on a free loopback port. That listener logs each
 * request and replies 200 with a body the test sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Xunit;

namespace MelraZo.Tests.GameCaster
{
    /// <summary>
    /// Tests in this collection share the FPSService singleton and static config, so no other
    /// collection may run alongside them.
    /// </summary>
    [CollectionDefinition("GameCaster", DisableParallelization = true)]
    public class GameCasterCollection
    {
    }

    internal class FakeActivation : IActivationInfoService
    {
        public event EventHandler OnProStatusChanged;
        public event EventHandler OnProFunctionOcuppy;
        /// <summary>
        /// Returns a fresh, empty ActivationData, which the engine tests rely on being treated as a
        /// free account.
        /// </summary>
        public Task<ActivationData> GetActivationInfo() { return Task.FromResult(new ActivationData()); }
        public Task OcuppyProFuncion() { return Task.FromResult(0); }
        public Task ReleaseProFunction() { return Task.FromResult(0); }
        public Task ShowUpgradToPro() { return Task.FromResult(0); }
    }

    internal class FakeConfigManager : IConfigManager
    {
        /// <summary>
        /// Returned as is by LoadConfigAsync, and null unless a test sets it.
        /// </summary>
        public AllConfig Stored;
        public readonly List<ConfigCarrier> Saved = new List<ConfigCarrier>();
        public Task<AllConfig> LoadConfigAsync() { return Task.FromResult(Stored); }
        /// <summary>
        /// Locked because saves may arrive on another thread, and readers take the same lock.
        /// </summary>
        public Task SaveConfigAsync(ConfigCarrier config) { lock (Saved) Saved.Add(config); return Task.FromResult(0); }
        public Task<string> GetDefaultBRB() { return Task.FromResult("default_BRB.png"); }
        public Task<string> GetDefaultLogo() { return Task.FromResult("default_logo.png"); }
    }

    /// <summary>
    /// Answers the plugins' REST calls on 127.0.0.1: requests the code makes to the platform hosts are
    /// created against this machine instead (WebRequest prefix registration).
    /// </summary>
    internal sealed class PlatformLoopback : IDisposable
    {
        /// <summary>
        /// Chosen once per process and shared by the listener and every redirected request.
        /// </summary>
        public static readonly int Port = FreePort();
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Bodies = new List<string>();
        public string ResponseBody = "";

        private class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) { return WebRequest.CreateHttp("http://127.0.0.1:" + Port + uri.PathAndQuery); }
        }

        static PlatformLoopback()
        {
            // The static constructor registers once per process. From then on, WebRequest.Create
            // for these hosts goes through Creator.
            WebRequest.RegisterPrefix("https://api.hitbox.tv/", new Creator());
            WebRequest.RegisterPrefix("https://api.twitch.tv/", new Creator());
        }

        public PlatformLoopback()
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            // Serves requests one at a time on a background task. When the listener closes,
            // GetContext throws and the loop returns.
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    string sent;
                    using (var reader = new StreamReader(context.Request.InputStream)) sent = reader.ReadToEnd();
                    lock (Requests)
                    {
                        // Entries read like "GET /path?q=1 id", ending in an empty tail when no
                        // Client-ID header was sent.
                        Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Request.Headers["Client-ID"]);
                        Bodies.Add(sent);
                    }
                    // ResponseBody is read for each request, so a test can change it between
                    // calls.
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(ResponseBody);
                    context.Response.StatusCode = 200;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The probe stops again so the port can be bound
            // later.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A port on this machine that accepts connections, and one that refuses them.</summary>
        public static Tuple<TcpListener, int> OpenAndClosedPorts()
        {
            var open = new TcpListener(IPAddress.Loopback, 0);
            open.Start();
            // The first port keeps listening until the caller stops it. The second was released by
            // FreePort, so nothing accepts on it.
            return Tuple.Create(open, FreePort());
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
