// Stand-in for the maker's other servers (see Servers.cs): runs them on their loopback addresses until Enter is pressed, or until stopped when its input is redirected.
using System;
using System.Threading;

namespace MelraZo.Servers
{
    public static class Program
    {
        /// <summary>Argument: the folder that keeps what arrives and holds the installer and component files.</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: MelraZo.Servers.exe <folder>");
                return 1;
            }
            using (var servers = new Servers(args[0]))
            {
                servers.Start();
                Console.WriteLine("Servers listening on {0}, keeping what arrives under {1}", string.Join(" ", servers.Prefixes), servers.Folder);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
