/*
 * Tests BoostService's handling of BoostConfig.xml. Building the service starts a config load, and
 * the tests poll the file until its saved content meets a condition. One test starts with no file
 * and expects the defaults to be written back. The other starts from a partial file and expects a
 * later change to be saved together with the loaded values. Setup is only the logger and a fresh
 * app name, and the ApplicationData folder is removed afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Ixtelin.Common.Storage;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster;
using MelraZo.Tests.Start;
using Xunit;

namespace MelraZo.Tests.Booster
{
    /// <summary>
    /// BoostConfig.xml in the ApplicationData storage folder, as BoostService loads, defaults and
    /// saves it. The service starts its config load itself; without a main window (no WPF here)
    /// its hotkey hook-up fails afterwards, which the file handling does not depend on.
    /// </summary>
    [Collection("StorageService")]
    public class BoostConfigTests : IDisposable
    {
        private const string FileName = "BoostConfig.xml";

        public BoostConfigTests()
        {
            StartTestLogger.EnsureInitialized();
            // A GUID in the app name gives each test its own storage folder, so one test's file is
            // not loaded by another.
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            string dir = StorageService.GetFolderPath(StorageFolders.ApplicationData);
            // The delete is skipped when no folder was made, since Directory.Delete throws on a
            // missing path.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WithoutAFile_TheDefaultsAreWrittenBack()
        {
            // Only the constructor runs; the load and the saving of the defaults follow without
            // any further call, which is why the test polls.
            new BoostService();

            // The condition accepts the first non-empty file, which in this test can only come
            // from the service.
            BoostConfig saved = WaitForSavedConfig(c => true);

            Assert.NotNull(saved);
            Assert.True(saved.IsRecommended);
            Assert.True(saved.IsAutoBoost);
            Assert.Equal("3+66", saved.StartBoostHotkey);
            Assert.Equal("3+82", saved.StartResoteHotkey);
            Assert.Equal("1+123", saved.ExitVisualDesktopHotkey);
            Assert.False(saved.IsGameDesktopEnabled);
        }

        [Fact]
        public void ASavedConfig_IsLoaded_AndAChangeIsSavedWithTheRest()
        {
            StorageService.SaveFile(StorageFolders.ApplicationData, FileName,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><BoostConfig><IsRecommended>false</IsRecommended><IsAutoBoost>false</IsAutoBoost>" +
                "<StartBoostHotkey>6+112</StartBoostHotkey><StartResoteHotkey>6+113</StartResoteHotkey></BoostConfig>", true);
            var service = new BoostService();

            // Only a loaded config takes the change, so the saved file shows it once the load is done.
            BoostConfig saved = WaitForSavedConfig(c =>
            {
                // Each poll asks for the change again and blocks until it completes. The poll
                // succeeds only when the file it read before the call already shows IsAutoBoost
                // true, that is, when a change from an earlier poll has been saved.
                service.SetAutoBoostEnable(true).Wait();
                return c.IsAutoBoost;
            });

            Assert.NotNull(saved);
            Assert.True(saved.IsAutoBoost);
            Assert.False(saved.IsRecommended);
            Assert.Equal("6+112", saved.StartBoostHotkey);
            Assert.Equal("6+113", saved.StartResoteHotkey);
            // The loaded file had no ExitVisualDesktopHotkey element, and the save keeps it null
            // instead of the "1+123" that the defaults carry.
            Assert.Null(saved.ExitVisualDesktopHotkey);
        }

        private static BoostConfig WaitForSavedConfig(Func<BoostConfig, bool> isDone)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 50 ms for at most 10 seconds and returns null on timeout, which the
            // callers' Assert.NotNull turns into a failure.
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                string xml = StorageService.GetFile(StorageFolders.ApplicationData, FileName);
                // A missing or empty file is skipped instead of deserialized.
                if (!string.IsNullOrEmpty(xml))
                {
                    BoostConfig config = UtilityHelper.Deserialize<BoostConfig>(xml);
                    if (isDone(config))
                    {
                        // The file is read again after isDone because a condition, such as the
                        // second test's, may trigger a save; the result is then the newest
                        // content.
                        return UtilityHelper.Deserialize<BoostConfig>(StorageService.GetFile(StorageFolders.ApplicationData, FileName));
                    }
                }
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
