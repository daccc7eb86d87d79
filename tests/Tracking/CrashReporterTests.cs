/*
 * Runs the built crash reporter in a temporary folder whose .config sends its hits to a local
 * recorder. It checks the hits sent when a crash log is present and when there is none.
 */
using System.IO;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class CrashReporterTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SendsTheCrashLogAsAnEventAndAFatalException(bool accountSdkFlag)
        {
            using (var collector = new LoopbackRecorder())
            {
                string dir = LoopbackRecorder.CopyOutput("MelraZo.CrashReporter", "*", LoopbackRecorder.For(8791, collector));
                File.Copy(Path.Combine(dir, "MelraZo.GoogleAnalytics.dll"), Path.Combine(dir, "MelraZo.exe"));
                Directory.CreateDirectory(Path.Combine(dir, "Log"));
                File.WriteAllText(Path.Combine(dir, "Log", "MelraZoCrash.log"), "NullReferenceException at Shell");

                // The reporter runs in dir, where it finds Log/MelraZoCrash.log; the flag adds
                // -accountsdkexception to its arguments.
                LoopbackRecorder.Run(Path.Combine(dir, "MelraZo.CrashReporter.exe"), accountSdkFlag ? "-accountsdkexception" : "", dir);

                // With a log the reporter sends two hits. First comes an event hit whose label is
                // the log text, then a fatal exception hit (exf=1) with the same text. The event
                // carries that particular action exactly when the flag is passed.
                Assert.Equal(2, collector.Requests.Count);
                Assert.Contains("t=event&", collector.Requests[0]);
                Assert.Contains("ec=Crash", collector.Requests[0]);
                Assert.Equal(accountSdkFlag, collector.Requests[0].Contains("ea=Natasha"));
                Assert.Contains("el=NullReferenceException%20at%20Shell", collector.Requests[0]);
                Assert.Contains("t=exception&", collector.Requests[1]);
                Assert.Contains("exd=NullReferenceException%20at%20Shell&exf=1", collector.Requests[1]);
            }
        }

        [Fact]
        public void SendsNothingWithoutACrashLog()
        {
            using (var collector = new LoopbackRecorder())
            {
                string dir = LoopbackRecorder.CopyOutput("MelraZo.CrashReporter", "*", LoopbackRecorder.For(8791, collector));
                File.Copy(Path.Combine(dir, "MelraZo.GoogleAnalytics.dll"), Path.Combine(dir, "MelraZo.exe"));

                LoopbackRecorder.Run(Path.Combine(dir, "MelraZo.CrashReporter.exe"), "", dir);

                // Without Log/MelraZoCrash.log the reporter sends neither hit.
                Assert.Empty(collector.Requests);
            }
        }
    }
}
