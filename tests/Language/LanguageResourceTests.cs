/*
 * Checks DefaultLanguageResource against real XML files: the constructor writes en.xml and de.xml
 * into a new temp folder, the tests look texts up in file and embedded modes, and Dispose deletes
 * the folder. xUnit builds a new instance for each test, so every test gets its own folder. In
 * en.xml, Title refers to AppName and Loop refers to Title, which is itself a reference; Only_En
 * exists only in English.
 */
using System;
using System.IO;
using System.Linq;
using Ixtelin.Language;
using Xunit;

namespace MelraZo.Tests.Language
{
    /// <summary>
    /// Ixtelin.Language's language lookup on real XML files: a key, a key referring to another key, a missing key,
    /// the primary-tag fallback and a language switch.
    /// </summary>
    public class LanguageResourceTests : IDisposable
    {
        // File mode trims leading '/' (pack style "/Languages" means a folder relative to the
        // working directory), so a rooted temp folder is given relative to the working directory.
        private readonly string _fullDir;
        /// <summary>
        /// The folder as handed to the resource: the full path on Windows, or a
        /// working-directory-relative path when the temp path is rooted at '/'.
        /// </summary>
        private readonly string _dir;

        public LanguageResourceTests()
        {
            _fullDir = Path.Combine(Path.GetTempPath(), "LangTest_" + Guid.NewGuid().ToString("N"));
            _dir = _fullDir.StartsWith("/") ? ToRelativePath(_fullDir) : _fullDir;
            Directory.CreateDirectory(_fullDir);
            File.WriteAllText(Path.Combine(_fullDir, "en.xml"),
                "<Texts><Text key=\"AppName\">Game Center</Text><Text key=\"Title\" ref=\"AppName\"/>" +
                "<Text key=\"Loop\" ref=\"Title\"/><Text key=\"Only_En\">English only</Text></Texts>");
            File.WriteAllText(Path.Combine(_fullDir, "de.xml"),
                "<Texts><Text key=\"AppName\">Spielzentrum</Text><Text key=\"Title\" ref=\"AppName\"/></Texts>");
        }

        private static string ToRelativePath(string rootedPath)
        {
            // Goes up one level for each segment of the working directory to reach the root, then
            // down to the target. For example, "/home/u/work" gives depth 3, so "/tmp/LangTest_x"
            // becomes "../../../tmp/LangTest_x".
            int depth = Directory.GetCurrentDirectory().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
            return string.Concat(Enumerable.Repeat("../", depth)) + rootedPath.TrimStart('/');
        }

        public void Dispose()
        {
            Directory.Delete(_fullDir, true);
        }

        [Fact]
        public void Lookup_ResolvesKeysReferencesAndMissingKeys()
        {
            var resource = new DefaultLanguageResource(_dir, LanguageLocateModes.File);
            resource.SetLanguageTag("en");

            Assert.Equal("Game Center", resource["AppName"]);
            // Key lookup ignores case.
            Assert.Equal("Game Center", resource["appname"]);
            Assert.Equal("Game Center", resource["Title"]);
            Assert.Null(resource["NoSuchKey"]);
            // Loop leads to Title, which is itself a reference, and that lookup throws instead of
            // returning a text.
            Assert.Throws<Exception>(() => resource["Loop"]);
        }

        [Fact]
        public void SetLanguageTag_SwitchesTextsAndRaisesLanguageChanged()
        {
            var resource = new DefaultLanguageResource(_dir, LanguageLocateModes.File);
            string changedTo = null;
            resource.LanguageChanged += (s, e) => changedTo = e.LanguageTag;

            resource.SetLanguageTag("en");
            Assert.Equal("English only", resource["Only_En"]);

            // No de-AT file exists, so the primary tag "de" is loaded; both CurrentLanguageTag and
            // the event report "de", the tag actually set.
            resource.SetLanguageTag("de-AT");
            Assert.Equal("de", resource.CurrentLanguageTag);
            Assert.Equal("de", changedTo);
            Assert.Equal("Spielzentrum", resource["Title"]);
            // A key missing from the current language gives null; there is no fallback to English.
            Assert.Null(resource["Only_En"]);
        }

        [Fact]
        public void EmbeddedMode_FindsTheLanguagesUnderThePackPath()
        {
            // The start falls back to "/MelraZo.Toolkit;component/Languages"; here the same form
            // names this test assembly's embedded Language/Embedded/*.xml.
            var resource = new DefaultLanguageResource("/MelraZo.Tests;component/Language/Embedded", LanguageLocateModes.Embedded);

            // In embedded mode the tags are read from the resource names under the pack path.
            Assert.Equal(new[] { "de", "en" }, resource.GetContainsLanguageTags().OrderBy(p => p));
            resource.SetLanguageTag("en-US");
            Assert.Equal("en", resource.CurrentLanguageTag);
            Assert.Equal("Game Center", resource["Title"]);
        }

        [Fact]
        public void UnsupportedTag_IsReportedAndRefused()
        {
            var resource = new DefaultLanguageResource(_dir, LanguageLocateModes.File);

            // IsSupported accepts a tag whose primary part has a file, while IsContains needs an
            // exact match; setting a tag that neither accepts throws.
            Assert.True(resource.IsSupported("en-GB"));
            Assert.False(resource.IsContains("en-GB"));
            Assert.False(resource.IsSupported("fr"));
            Assert.Throws<Exception>(() => resource.SetLanguageTag("fr"));
        }
    }
}
