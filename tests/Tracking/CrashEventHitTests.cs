using System;
using System.IO;
using Ixtelin.GoogleAnalytics.Core;
using MelraZo.GoogleAnalytics;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class CrashEventHitTests
    {
        [Fact]
        public void CrashEventDoesNotCarryTheGameOfThePreviousHit()
        {
            using (var collector = new LoopbackRecorder())
            {
                string config = Path.Combine(Path.GetTempPath(), "melrazo-" + Guid.NewGuid().ToString("N") + ".config");
                File.WriteAllText(config, "<configuration><appSettings><add key=\"" + HitsTracker.EndpointSettingName +
                    "\" value=\"http://127.0.0.1:" + collector.Port + "/collect\"/></appSettings></configuration>");
                var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(CrashEventHitTests).Assembly.Location), ConfigurationFile = config };
                var domain = AppDomain.CreateDomain("crashevent", null, setup);
                try
                {
                    domain.DoCallBack(SendLaunchThenCrash);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }

                var hits = collector.Requests.ToArray();
                Assert.Equal(2, hits.Length);
                Assert.Contains("cd3=SomeGame", hits[0]);
                Assert.Contains("ec=Crash", hits[1]);
                Assert.DoesNotContain("cd3=", hits[1]);
            }
        }

        private static void SendLaunchThenCrash()
        {
            CortexGAHitsTracker.Instance.Initialize("1.0");
            CortexGAHitsTracker.Instance.SendLaunchGameHitAsync("SomeGame", GameLaunchMethod.MainUI).Wait();
            CortexGAHitsTracker.Instance.SendExceptionEventHitAsync("boom").Wait();
        }
    }
}
