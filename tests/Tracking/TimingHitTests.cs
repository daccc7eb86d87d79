using System;
using System.IO;
using Ixtelin.GoogleAnalytics.Core;
using MelraZo.GoogleAnalytics;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("Loopback")]
    public class TimingHitTests
    {
        [Fact]
        public void ClaimTimingGoesOutAsATimingHit()
        {
            using (var collector = new LoopbackRecorder())
            {
                // The hit is sent in a domain of its own whose .config points the endpoint setting at the collector.
                string config = Path.Combine(Path.GetTempPath(), "melrazo-" + Guid.NewGuid().ToString("N") + ".config");
                File.WriteAllText(config, "<configuration><appSettings><add key=\"" + HitsTracker.EndpointSettingName +
                    "\" value=\"http://127.0.0.1:" + collector.Port + "/collect\"/></appSettings></configuration>");
                var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(TimingHitTests).Assembly.Location), ConfigurationFile = config };
                var domain = AppDomain.CreateDomain("timing", null, setup);
                try
                {
                    domain.DoCallBack(SendClaimTiming);
                    Assert.True((bool)domain.GetData("sent"));
                }
                finally
                {
                    AppDomain.Unload(domain);
                }

                var hit = collector.Requests.ToArray()[0];
                Assert.StartsWith("POST /collect", hit);
                Assert.Contains("&t=timing&", hit);
                Assert.Contains("&utc=Rewards&utv=Daily%20Login%20Claim&utt=1500", hit);
            }
        }

        private static void SendClaimTiming()
        {
            CortexGAHitsTracker.Instance.Initialize("1.0");
            var result = CortexGAHitsTracker.Instance.SendRewardsClaimDailyLoginPerformance(DailyLoginClaimSources.ClaimButton, 1500).Result;
            AppDomain.CurrentDomain.SetData("sent", result.Success);
        }
    }
}
