/*
 * Runs the built install-stats program against values it reads from the current user's registry.
 * It checks what the program reports to two local recorders: a signed stats request and an
 * analytics hit. A report status of "0" means not yet reported, so the program sends both and sets
 * the status to "1". With "1" already set it sends nothing.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class InstallStatsTests
    {
        private static void SetInstallerValues(string reportStatus, string actionType)
        {
            // Creates the key if it is missing and overwrites any values left by an earlier test.
            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Ixtelin\MelraZo"))
            {
                key.SetValue("ReportStatus", reportStatus);
                key.SetValue("ActionType", actionType);
                key.SetValue("UUID", "6F9619FF-8B86");
                key.SetValue("OldVersion", "1.5");
                key.SetValue("CurrentVersion", "2.0");
            }
        }

        private static string ReportStatus()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo"))
                return key.GetValue("ReportStatus").ToString();
        }

        [Theory]
        [InlineData("Install", "ea=Install")]
        [InlineData("upgrade", "ea=Upgrade&el=1.5")]
        [InlineData("uninstall", "ea=Uninstall")]
        public void ReportsTheInstallerActionOnceWithSignedStatsAndAHit(string actionType, string hit)
        {
            SetInstallerValues("0", actionType);
            using (var stats = new LoopbackRecorder())
            using (var collector = new LoopbackRecorder())
            {
                // Alone in a folder: the analytics assemblies must come from the exe's own resources.
                string dir = LoopbackRecorder.CopyOutput("Ixtelin.Evnelia.InstallStats", "CortexInstallStats.exe*", LoopbackRecorder.For(8792, stats), LoopbackRecorder.For(8791, collector));
                LoopbackRecorder.Run(Path.Combine(dir, "CortexInstallStats.exe"), "", dir);

                // The expected path uses the action and the UUID in lower case, whatever case the
                // registry holds; for example "upgrade" gives
                // /installstat?action=upgrade&oldversion=1.5&version=2.0&uuid=6f9619ff-8b86.
                string path = "/installstat?action=" + actionType.ToLower() + "&oldversion=1.5&version=2.0&uuid=6f9619ff-8b86";
                string signature;
                // The expected signature is the lowercase hex HMAC-SHA256 of that path and query.
                // It is sent in the Authorization header with an empty body.
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER")))
                    signature = string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(path)).Select(b => b.ToString("x2")));
                Assert.Equal("GET " + path + " " + signature + " ", stats.Requests.Single());
                // The hit's event action is the capitalized action, and an upgrade adds the old
                // version as the label.
                Assert.Contains("ec=System&" + hit, collector.Requests.Single());
                // The program marks the report as done.
                Assert.Equal("1", ReportStatus());
            }
        }

        [Fact]
        public void SendsNothingOnceReported()
        {
            SetInstallerValues("1", "install");
            using (var stats = new LoopbackRecorder())
            using (var collector = new LoopbackRecorder())
            {
                string dir = LoopbackRecorder.CopyOutput("Ixtelin.Evnelia.InstallStats", "CortexInstallStats.exe*", LoopbackRecorder.For(8792, stats), LoopbackRecorder.For(8791, collector));
                LoopbackRecorder.Run(Path.Combine(dir, "CortexInstallStats.exe"), "", dir);

                Assert.Empty(stats.Requests);
                Assert.Empty(collector.Requests);
            }
        }
    }
}
