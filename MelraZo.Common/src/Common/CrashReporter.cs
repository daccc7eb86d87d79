using System;
using System.Diagnostics;
using System.IO;
using MelraZo.Common.Logging;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// Hands an exception to the crash reporter program (MelraZo.CrashReporter.exe next to this
    /// program): the exception text goes to Log\MelraZoCrash.log, which the reporter reads and
    /// sends.
    /// </summary>
    public class CrashReporter
    {
        public const string CrashLogFileName = "MelraZoCrash.log";
        public const string CrashReporterFileName = "MelraZo.CrashReporter.exe";

        private static readonly CrashReporter _default = new CrashReporter();
        private readonly object _lock = new object();

        public static CrashReporter Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Writes the crash log and starts the reporter. isAccountSDKException marks an exception
        /// of the account SDK (reporter argument -AccountSDKException). With isWaitForExit the call
        /// returns once the reporter has sent the report, at most 10 seconds later. Failures are
        /// only logged.
        /// </summary>
        public void SendReport(Exception ex, bool isAccountSDKException, bool isWaitForExit = false)
        {
            if (ex == null) throw new ArgumentNullException("ex");

            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                Process process;
                lock (_lock)
                {
                    string logDirectory = Path.Combine(baseDirectory, "Log");
                    Directory.CreateDirectory(logDirectory);
                    File.WriteAllText(Path.Combine(logDirectory, CrashLogFileName), ex.ToString());

                    var startInfo = new ProcessStartInfo(Path.Combine(baseDirectory, CrashReporterFileName))
                    {
                        Arguments = isAccountSDKException ? "-AccountSDKException" : string.Empty,
                        WorkingDirectory = baseDirectory,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    process = Process.Start(startInfo);
                }

                if (isWaitForExit && process != null)
                {
                    process.WaitForExit(10000);
                }
            }
            catch (Exception e)
            {
                LogService.Error(string.Format("Send crash report failed.\r\n{0}", e));
            }
        }
    }
}
