using System;
using MelraZo.Common.Navigation;
using Xunit;

namespace MelraZo.Tests.Start
{
    public class PagePathTests
    {
        [Fact]
        public void FromUri_SplitsTheThreeNamesOfAMainRegionUri()
        {
            var path = PagePath.FromUri(new PagePath("Games", "Games_MyGames", "Games_Detail").ToUri());

            Assert.Equal("Games", path.FirstName);
            Assert.Equal("Games_MyGames", path.SecondName);
            Assert.Equal("Games_Detail", path.PageName);
        }

        [Theory]
        [InlineData("/Games/Games_MyGames")]
        [InlineData("/Games/Games_MyGames/Games_MyGames/Extra")]
        [InlineData("MelraZo.Views.FirstNavigationBarView")]
        public void FromUri_RejectsAPathWithoutExactlyThreeParts(string uri)
        {
            Assert.Throws<Exception>(() => PagePath.FromUri(new Uri(uri, UriKind.RelativeOrAbsolute)));
        }

        [Theory]
        [InlineData(null, "Games_MyGames", "Games_MyGames")]
        [InlineData("Games", "", "Games_MyGames")]
        [InlineData("Games", "Games_MyGames", null)]
        public void ToUri_RejectsAnEmptyName(string firstName, string secondName, string pageName)
        {
            Assert.Throws<Exception>(() => new PagePath(firstName, secondName, pageName).ToUri());
        }
    }
}
