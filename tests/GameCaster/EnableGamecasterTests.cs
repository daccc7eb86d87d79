using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Common.Storage;
using Ixtelin.GameCaster.Common.Configs;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Services.Gamecaster;
using Microsoft.Practices.Prism.PubSubEvents;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// Turning capture off before the engine ever ran: the setting is stored and the change is
    /// published for data tracking. (Turning it on starts the engine in its host window: WPF.)
    /// </summary>
    [Collection("StorageService")]
    public class EnableGamecasterTests : IDisposable
    {
        public EnableGamecasterTests()
        {
            GamecasterTestEnvironment.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_Gamecaster_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            try
            {
                System.IO.Directory.Delete(StorageService.GetFolderPath(StorageFolders.Roaming), true);
            }
            catch (System.IO.IOException)
            {
            }
        }

        [Fact]
        public async Task TurningCaptureOffIsStoredAndPublished()
        {
            var module = GamecasterTestEnvironment.CreateModule();
            module.Config = AllConfig.CreateDefaultConfig();
            var published = new List<bool>();
            var gamecasterEnabled = EventService.GetEvent<GamecasterEnabledEvent>();
            var token = gamecasterEnabled.Subscribe(published.Add, ThreadOption.PublisherThread, true);
            try
            {
                await module.EnableGamecastAsync(false);
                await module.EnableGamecastAsync(false);
            }
            finally
            {
                gamecasterEnabled.Unsubscribe(token);
                // The module's 2-s delayed save of the change then writes nothing into a later test's storage.
                module.Config = null;
            }

            // Published once: the second call changes nothing.
            Assert.Equal(new[] { false }, published);
            Assert.False(module.ServiceStatus.IsBusy);
            var stored = await new ConfigManagerForSDK().LoadConfigAsync();
            Assert.False(stored.CommonConfig.IsEnableGamecast);
            Assert.False(stored.CommonConfig.IsShowOverlay);
        }
    }
}
