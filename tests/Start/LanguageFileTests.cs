using System;
using System.IO;
using Ixtelin.Language;
using Xunit;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// The English file the start loads (026 Languages/en.xml, copied next to the tests as
    /// Start/Languages/en.xml), read the way CreateShell reads the Languages folder next to the exe.
    /// </summary>
    public class LanguageFileTests
    {
        [Fact]
        public void EnglishFile_LoadsAndHoldsTheTextsOfTheBarsAndTheSettings()
        {
            // The folder is named as the bootstrapper names it: "/Languages", relative to the
            // working directory.
            string dir = Path.Combine(Path.GetDirectoryName(typeof(LanguageFileTests).Assembly.Location), "Start", "Languages");
            var current = new Uri(Environment.CurrentDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            string relative = Uri.UnescapeDataString(current.MakeRelativeUri(new Uri(dir)).ToString());
            var resource = new DefaultLanguageResource("/" + relative, LanguageLocateModes.File);

            Assert.True(resource.IsSupported("en-US"));
            resource.SetLanguageTag("en");

            Assert.Equal("en", resource.CurrentLanguageTag);
            foreach (var key in new[] { "Games", "Deals_Featured", "Navigation_Back", "Settings_General", "Settings_Notifications", "Feedback", "About", "AppName", "Systray_ShellMinimized" })
            {
                Assert.False(string.IsNullOrEmpty(resource[key]), key);
            }
        }
    }
}
