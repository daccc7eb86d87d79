/*
 * Runs a TweakInfomation through UtilityHelper.Serialize and Deserialize<T>, checking which
 * TweakItem members reach the XML and what a read-back item holds. A second test checks that XML
 * whose root is not a TweakInfomation makes the read throw.
 */
using System.IO;
using System.Text;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster;
using MelraZo.Services.Booster.Model;
using Xunit;

namespace MelraZo.Tests.Booster
{
    /// <summary>
    /// The tweak export/import file: TweakService writes a TweakInfomation (system version and
    /// items) and reads the same form back, refusing a file of another system version.
    /// </summary>
    public class TweakFileTests
    {
        [Fact]
        public void AnExportedFile_ReadsBack_WithTheSystemAndTheValuesOnly()
        {
            // T01 sets Describe and IsSelectedForTweak so that the DoesNotContain checks below
            // have something to leave out.
            var information = new TweakInfomation
            {
                System = OSVersion.Win10,
                TweakItems = new TweakItems
                {
                    new TweakItem { Code = "T01", ValueNew = "1", RecommendValue = "0", ValueDefault = "1", Describe = "shown only", IsSelectedForTweak = false },
                    new TweakItem { Code = "T02", ValueNew = "200", RecommendValue = "100" },
                }
            };

            // The element names are asserted as raw text, so renaming a serialized member or the
            // collection element breaks these checks.
            string xml = UtilityHelper.Serialize(information);

            Assert.Contains("<System>Win10</System>", xml);
            Assert.Contains("<TweakItems>", xml);
            Assert.Contains("<Code>T01</Code>", xml);
            Assert.Contains("<ValueNew>200</ValueNew>", xml);
            Assert.Contains("<RecommendValue>100</RecommendValue>", xml);
            Assert.DoesNotContain("Describe", xml);
            Assert.DoesNotContain("IsSelectedForTweak", xml);

            // Deserialize takes a stream, so the same string is wrapped as UTF-8 bytes.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                TweakInfomation read = UtilityHelper.Deserialize<TweakInfomation>(stream);
                Assert.Equal(OSVersion.Win10, read.System);
                // Item order survives the round trip: index 1 is still T02.
                Assert.Equal(2, read.TweakItems.Count);
                Assert.Equal("T02", read.TweakItems[1].Code);
                Assert.Equal("200", read.TweakItems[1].ValueNew);
                Assert.Equal("100", read.TweakItems[1].RecommendValue);
                // Not in the file: an imported item starts selected.
                Assert.True(read.TweakItems[0].IsSelectedForTweak);
            }
        }

        [Fact]
        public void AFileThatIsNotATweakFile_FailsToRead()
        {
            // The System child is well formed; only the root element Other differs from an
            // exported file.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes("<Other><System>Win10</System></Other>")))
            {
                // ThrowsAny accepts any exception type, so the test does not fix which one the
                // read raises.
                Assert.ThrowsAny<System.Exception>(() => UtilityHelper.Deserialize<TweakInfomation>(stream));
            }
        }
    }
}
