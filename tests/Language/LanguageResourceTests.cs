using System;
using System.IO;
using Ixtelin.Language;
using Xunit;

namespace MelraZo.Tests.Language
{
    /// <summary>
    /// 004's language lookup on real XML files: a key, a key referring to another key, a missing key,
    /// the primary-tag fallback and a language switch.
    /// </summary>
    public class LanguageResourceTests : IDisposable
    {
        // File mode trims leading '/' (pack style "/Languages" means a folder relative to the
        // working directory), so the test folder is given relative to it.
        private readonly string _dir;

        public LanguageResourceTests()
        {
            _dir = "LangTest_" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "en.xml"),
                "<Texts><Text key=\"AppName\">Game Center</Text><Text key=\"Title\" ref=\"AppName\"/>" +
                "<Text key=\"Loop\" ref=\"Title\"/><Text key=\"Only_En\">English only</Text></Texts>");
            File.WriteAllText(Path.Combine(_dir, "de.xml"),
                "<Texts><Text key=\"AppName\">Spielzentrum</Text><Text key=\"Title\" ref=\"AppName\"/></Texts>");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Lookup_ResolvesKeysReferencesAndMissingKeys()
        {
            var resource = new DefaultLanguageResource(_dir, LanguageLocateModes.File);
            resource.SetLanguageTag("en");

            Assert.Equal("Game Center", resource["AppName"]);
            Assert.Equal("Game Center", resource["appname"]);
            Assert.Equal("Game Center", resource["Title"]);
            Assert.Null(resource["NoSuchKey"]);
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

            resource.SetLanguageTag("de-AT");
            Assert.Equal("de", resource.CurrentLanguageTag);
            Assert.Equal("de", changedTo);
            Assert.Equal("Spielzentrum", resource["Title"]);
            Assert.Null(resource["Only_En"]);
        }

        [Fact]
        public void UnsupportedTag_IsReportedAndRefused()
        {
            var resource = new DefaultLanguageResource(_dir, LanguageLocateModes.File);

            Assert.True(resource.IsSupported("en-GB"));
            Assert.False(resource.IsContains("en-GB"));
            Assert.False(resource.IsSupported("fr"));
            Assert.Throws<Exception>(() => resource.SetLanguageTag("fr"));
        }
    }
}
