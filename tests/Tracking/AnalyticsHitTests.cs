/*
 * Sends analytics hits through the shared tracker in a separate AppDomain and checks what reaches
 * a local recorder. Send writes a temporary .config whose endpoint setting points at the
 * recorder's port. It then runs a static sender method in the new domain, reads back its success
 * flag and unloads the domain, so the tracker singleton starts fresh for every test.
 */
using System;
using System.IO;
using Ixtelin.GoogleAnalytics.Core;
using MelraZo.GoogleAnalytics;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class AnalyticsHitTests
    {
        [Fact]
        public void ClaimTimingGoesOutAsATimingHit()
        {
            // A timing hit carries the category in utc, the variable in utv and the time in
            // milliseconds in utt, here 1500 as passed by the sender.
            var hit = Send(SendClaimTiming)[0];
            Assert.StartsWith("POST /collect", hit);
            Assert.Contains("&t=timing&", hit);
            Assert.Contains("&utc=Rewards&utv=Daily%20Login%20Claim&utt=1500", hit);
        }

        [Fact]
        public void CrashEventDoesNotCarryTheGameOfThePreviousHit()
        {
            var hits = Send(SendLaunchThenCrash);
            Assert.Equal(2, hits.Length);
            Assert.Contains("cd3=SomeGame", hits[0]);
            Assert.Contains("ec=Crash", hits[1]);
            // The game sent as cd3 with the launch hit must not carry over to the crash event that
            // follows it.
            Assert.DoesNotContain("cd3=", hits[1]);
        }

        /// <summary>The hits are sent in a domain of their own whose .config points the endpoint setting at the collector.</summary>
        private static string[] Send(CrossAppDomainDelegate send)
        {
            using (var collector = new LoopbackRecorder())
            {
                string config = Path.Combine(Path.GetTempPath(), "melrazo-" + Guid.NewGuid().ToString("N") + ".config");
                File.WriteAllText(config, "<configuration><appSettings><add key=\"" + HitsTracker.EndpointSettingName +
                    "\" value=\"http://127.0.0.1:" + collector.Port + "/collect\"/></appSettings></configuration>");
                var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(AnalyticsHitTests).Assembly.Location), ConfigurationFile = config };
                var domain = AppDomain.CreateDomain("hits", null, setup);
                try
                {
                    domain.DoCallBack(send);
                    // The sender stores its result under "sent" in its own domain, so it is read
                    // back here before the domain goes away.
                    Assert.True((bool)domain.GetData("sent"));
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                // Each recorded request reads as method, path, Authorization and body, so the hit
                // parameters sit in the body after "POST /collect".
                return collector.Requests.ToArray();
            }
        }

        private static void SendClaimTiming()
        {
            CortexGAHitsTracker.Instance.Initialize("1.0");
            var result = CortexGAHitsTracker.Instance.SendRewardsClaimDailyLoginPerformance(DailyLoginClaimSources.ClaimButton, 1500).Result;
            AppDomain.CurrentDomain.SetData("sent", result.Success);
        }

        private static void SendLaunchThenCrash()
        {
            CortexGAHitsTracker.Instance.Initialize("1.0");
            CortexGAHitsTracker.Instance.SendLaunchGameHitAsync("SomeGame", GameLaunchMethod.MainUI).Wait();
            AppDomain.CurrentDomain.SetData("sent", CortexGAHitsTracker.Instance.SendExceptionEventHitAsync("boom").Result.Success);
        }
    }
}
