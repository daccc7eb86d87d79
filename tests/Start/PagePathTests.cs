/*
 * Checks PagePath's validation: FromUri throws for a path of only two segments, and ToUri throws
 * when any one of the three names is null or empty.
 */
using System;
using MelraZo.Common.Navigation;
using Xunit;

namespace MelraZo.Tests.Start
{
    public class PagePathTests
    {
        [Fact]
        public void FromUri_RejectsAPathWithoutExactlyThreeParts()
        {
            Assert.Throws<Exception>(() => PagePath.FromUri(new Uri("/Games/Games_MyGames", UriKind.RelativeOrAbsolute)));
        }

        [Theory]
        [InlineData(null, "Games_MyGames", "Games_MyGames")]
        [InlineData("Games", "", "Games_MyGames")]
        [InlineData("Games", "Games_MyGames", null)]
        public void ToUri_RejectsAnEmptyName(string firstName, string secondName, string pageName)
        {
            // Each row leaves exactly one name null or empty, while the other two are valid names.
            Assert.Throws<Exception>(() => new PagePath(firstName, secondName, pageName).ToUri());
        }
    }
}
