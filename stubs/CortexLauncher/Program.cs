// Stand-in for the maker's launcher (CortexLauncher.exe), which Start with Windows ("-autorun", MelraZo.Common AppConfig) and the
// tray's relaunch ("-systray", MelraZo.Services.Account IxtelinCenterService) start: it starts MelraZo.exe from its own folder with the
// arguments it got.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CortexLauncher
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            Process.Start(new ProcessStartInfo(Path.Combine(directory, "MelraZo.exe"))
            {
                Arguments = string.Join(" ", args.Select(a => "\"" + a + "\"")),
                WorkingDirectory = directory,
                UseShellExecute = false
            });
        }
    }
}
