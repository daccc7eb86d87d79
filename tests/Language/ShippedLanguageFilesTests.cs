using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.Language;
using Xunit;

namespace MelraZo.Tests.Language
{
    /// <summary>
    /// The language files MelraZo ships (copied next to the tests as Start/Languages), read as CreateShell
    /// reads them: the folder, else the copy embedded in MelraZo.Toolkit.
    /// </summary>
    public class ShippedLanguageFilesTests
    {
        [Fact]
        public void EveryListedLanguage_LoadsWithEveryKeyOfEnglish()
        {
            string dir = Path.Combine(Path.GetDirectoryName(typeof(ShippedLanguageFilesTests).Assembly.Location), "Start", "Languages");
            var current = new Uri(Environment.CurrentDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            string relative = Uri.UnescapeDataString(current.MakeRelativeUri(new Uri(dir)).ToString());
            var keys = XDocument.Load(Path.Combine(dir, "en.xml")).Root.Elements().Select(p => p.Attribute("key").Value).ToList();
            typeof(MelraZo.Toolkit.Converters.HotKeyConverter).Assembly.GetName();

            foreach (var resource in new[] {
                new DefaultLanguageResource("/" + relative, LanguageLocateModes.File),
                new DefaultLanguageResource("/MelraZo.Toolkit;component/Languages", LanguageLocateModes.Embedded) })
            {
                // The bootstrapper's list, the same tags as the two language lists of the settings.
                foreach (var tag in new[] { "de", "en", "es", "fr", "ja", "ko", "pt", "ru", "zh-cht", "zh-cn" })
                {
                    resource.SetLanguageTag(tag);
                    Assert.Equal(tag, resource.CurrentLanguageTag);
                    Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(resource[key]), tag + ": " + key));
                }
            }
        }
    }
}
