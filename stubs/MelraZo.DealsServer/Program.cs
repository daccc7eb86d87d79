// Stand-in for the deals web API server (see DealsServer.cs): runs it on a loopback prefix until Enter is pressed, or until stopped when its input is redirected.
using System;
using System.Threading;

namespace MelraZo.DealsServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [prefix, default http://127.0.0.1:8630/] [data file (JSON, see DealsServerData)] [signing key, default the key the client signs with].
        /// </summary>
        public static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8630/";
            var data = args.Length > 1 ? DealsServerData.Load(args[1]) : new DealsServerData();
            var key = args.Length > 2 ? args[2] : DealsServer.ClientSigningKey;
            using (var server = new DealsServer(prefix, key, data))
            {
                server.Start();
                Console.WriteLine("Deals server listening on {0}", prefix);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
