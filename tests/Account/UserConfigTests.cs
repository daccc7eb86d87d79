/*
 * Checks that UserConfig reads the UI language from UserConfig2.xml in the CortexFolder storage
 * folder, keeps LanguageTags.system when the content is empty, missing or unreadable, and writes a
 * set language back. Each test writes or deletes the file and then clears the cached singleton, so
 * the next Instance loads the file anew.
 */
using System.Reflection;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account;
using Xunit;

namespace MelraZo.Tests.Account
{
    /// <summary>
    /// UserConfig keeps the UI language in UserConfig2.xml of the user's folder.
    /// </summary>
    [Collection("StorageService")]
    public class UserConfigTests : AccountTestBase
    {
        private const string FileName = "UserConfig2.xml";

        public UserConfigTests()
        {
            // Runs after the base constructor has set a fresh app name, and sets the storage user
            // account under which these files live.
            StorageService.SetUserAccount("userconfig-test");
        }

        /// <summary>
        /// An empty Language element, text that is not XML and an empty file all leave the language
        /// at the system default.
        /// </summary>
        [Theory]
        [InlineData("<UserConfig><Language>de</Language></UserConfig>", "de")]
        [InlineData("<UserConfig><Language></Language><Other>x</Other></UserConfig>", null)]
        [InlineData("not xml", null)]
        [InlineData("", null)]
        public void Load_reads_the_language_or_keeps_the_default(string content, string expected)
        {
            StorageService.SaveFile(StorageFolders.CortexFolder, FileName, content, true);
            ResetInstance();

            Assert.Equal(expected ?? LanguageTags.system, UserConfig.Instance.Language);
        }

        [Fact]
        public void Save_writes_the_language_that_the_next_load_reads()
        {
            // Deleting the file first makes the save the only source of what the next load reads.
            StorageService.DeleteFile(StorageFolders.CortexFolder, FileName);
            ResetInstance();
            var config = UserConfig.Instance;
            config.Language = "fr";
            config.Save(true);

            Assert.Contains("<Language>fr</Language>", StorageService.GetFile(StorageFolders.CortexFolder, FileName));
            ResetInstance();
            Assert.Equal("fr", UserConfig.Instance.Language);
        }

        private static void ResetInstance()
        {
            // Setting the private static _instance to null drops the loaded config, so the next
            // UserConfig.Instance loads the file again.
            typeof(UserConfig).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
