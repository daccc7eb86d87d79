using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.Capture;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Services.Gamecaster;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// The encoder list's download button asks the account service's component service for the
    /// encoder's component: for x264 that is X264, which the service detects and downloads in both
    /// builds (32- and 64-bit).
    /// </summary>
    public class EncoderComponentTests
    {
        [Fact]
        public void X264DownloadAsksForBothBuilds()
        {
            GamecasterTestEnvironment.EnsureInitialized();
            var components = new RecordingComponentService();
            var module = new GamecasterServiceModule(null, null, components, new ConfigManagerForSDK());

            module.RedownloadComponentCommand.Execute(new EncoderObject { Encoder = Encoder.x264 });

            Assert.Equal(ComponentTypes.X264, Assert.Single(components.Downloads));
        }

        private sealed class RecordingComponentService : IComponentService
        {
            public readonly List<ComponentTypes> Downloads = new List<ComponentTypes>();
            public Task<bool> DetectComponent(ComponentTypes component) { return Task.FromResult(false); }
            public Task StartDownloadComponent(ComponentTypes component) { Downloads.Add(component); return Task.FromResult(0); }
        }
    }
}
