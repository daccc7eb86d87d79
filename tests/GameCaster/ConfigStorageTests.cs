/*
 * Checks ConfigManagerForSDK's save and load of the gamecaster config, and that DelayExecuter
 * keeps running actions after one throws. The constructor gives each test its own roaming storage
 * app name and Dispose deletes that folder, so no stored config carries over between tests.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.Common.Storage;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Models;
using MelraZo.Services.Gamecaster;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// MelraZo.Services.Gamecaster's config manager keeps the gamecaster config as one JSON file in the roaming storage.
    /// </summary>
    [Collection("StorageService")]
    public class ConfigStorageTests : IDisposable
    {
        public ConfigStorageTests()
        {
            GamecasterTestEnvironment.EnsureInitialized();
            // xUnit builds one class instance per test, so the new GUID gives each test its own
            // folder.
            StorageService.SetAppName("Ixtelin", "MelraZoTest_Gamecaster_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            try
            {
                // Only an IOException from the delete is ignored; any other exception still fails
                // the test.
                System.IO.Directory.Delete(StorageService.GetFolderPath(StorageFolders.Roaming), true);
            }
            catch (System.IO.IOException)
            {
            }
        }

        [Fact]
        public async Task SavedConfigLoadsBackWithTheUILanguage()
        {
            var manager = new ConfigManagerForSDK();
            var config = AllConfig.CreateDefaultConfig();
            config.CommonConfig.CaptureFileSaveDirectory = "E:\\Clips";
            config.ShortcutKeyConfig.ScreenshotHotkey = "2+80";
            // fr is set so the test can show that loading does not keep the saved language.
            config.CommonConfig.LanguageType = LanguageType.fr;

            await manager.SaveConfigAsync(new ConfigCarrier() { Config = config, ConfigTypeName = "AllConfig" });
            // Flushed before a fresh manager loads, so the result comes from storage and not from
            // the saving instance.
            StorageService.FlushAllFile();
            var loaded = await new ConfigManagerForSDK().LoadConfigAsync();

            Assert.NotNull(loaded);
            Assert.NotSame(config, loaded);
            Assert.Equal("E:\\Clips", loaded.CommonConfig.CaptureFileSaveDirectory);
            Assert.Equal("2+80", loaded.ShortcutKeyConfig.ScreenshotHotkey);
            // On load, LanguageType is set from the current UI language tag, replacing the saved
            // value.
            Assert.Equal(GamecasterServiceModule.ConvertLanguageType(Ixtelin.Toolkit.Language.LanguageService.Resource.CurrentLanguageTag), loaded.CommonConfig.LanguageType);
            Assert.NotEqual(LanguageType.fr, loaded.CommonConfig.LanguageType);
        }

        [Fact]
        public async Task SectionSaveChangesOnlyThatSection()
        {
            var manager = new ConfigManagerForSDK();
            await manager.SaveConfigAsync(new ConfigCarrier() { Config = AllConfig.CreateDefaultConfig(), ConfigTypeName = "AllConfig" });
            var shortcuts = new ShortcutKeyConfig() { ScreenshotHotkey = "4+81" };

            // ConfigTypeName names the section the carrier replaces; here only ShortcutKeyConfig
            // changes.
            await manager.SaveConfigAsync(new ConfigCarrier() { Config = shortcuts, ConfigTypeName = "ShortcutKeyConfig" });
            var loaded = await manager.LoadConfigAsync();

            Assert.Equal("4+81", loaded.ShortcutKeyConfig.ScreenshotHotkey);
            // IsShowOverlay still holds the value from the default config saved first, which the
            // section save left alone.
            Assert.True(loaded.CommonConfig.IsShowOverlay);
        }

        [Fact]
        public async Task DelayedSavesGoOnAfterOneThrows()
        {
            // A delay of 0 lets each action run without waiting.
            var executer = new DelayExecuter(0);
            // The action's exception reaches the task that Execute returns.
            await Assert.ThrowsAsync<InvalidOperationException>(() => executer.Execute(() => { throw new InvalidOperationException(); }));

            var saved = false;
            var next = executer.Execute(() => saved = true);
            // If next never completes, the 5-second delay wins WhenAny and Assert.Same fails
            // instead of the test hanging.
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(5000)));
            Assert.True(saved);
        }

        [Fact]
        public async Task NoStoredConfigLoadsNull()
        {
            // The folder is new, so nothing is stored, and load returns null rather than a default
            // config.
            Assert.Null(await new ConfigManagerForSDK().LoadConfigAsync());
        }
    }
}
