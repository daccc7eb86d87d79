/*
 * Drives page navigation through the static NavigationService and checks three things: the back
 * and forward history, how each arriving page was reached, and what happens when a page refuses to
 * be left. Each test starts from fresh regions, each with its own navigation service and journal,
 * filled with TestPage objects from PageLocator. Results are read from NavigationService's current
 * path and flags and from the main region's single active view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// Page navigation with back/forward as the program sets it up: the static NavigationService
    /// (MelraZo.Common) over a main region whose navigation service keeps MelraZo.Common's journal, with the Prism
    /// stand-in and a region made in code. MelraZo.Common's content loaders name FrameworkElement, which does
    /// not load under Mono, so the stand-in's default loader makes the pages here.
    /// </summary>
    [Collection("NavigationService")]
    public class RegionNavigationTests
    {
        /// <summary>
        /// The region pages are shown in; ActivePage reads the current TestPage from it.
        /// </summary>
        private readonly IRegion _mainRegion;

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from a newly initialized
        /// NavigationService with empty history. The collection keeps these tests from running at
        /// once over that static state.
        /// </summary>
        public RegionNavigationTests()
        {
            StartTestLogger.EnsureInitialized();
            TestEventAggregator.EnsureInitialized();

            var locator = new PageLocator();
            _mainRegion = CreateRegion("Main", locator);
            // The main region is passed second; the four other regions are only created here, and
            // no test navigates them.
            NavigationService.Initialize(new RegionManager(), _mainRegion, CreateRegion("FirstNavigationBar", locator),
                CreateRegion("SecondNavigationBar", locator), CreateRegion("FirstToolbar", locator), CreateRegion("SecondToolbar", locator));
        }

        [Fact]
        public void GoBackAndGoForward_WalkTheHistory_AndTellThePageHowItWasReached()
        {
            NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
            NavigationService.Navigate("Deals", "Deals_Featured", "Deals_Featured");
            Assert.True(NavigationService.CanGoBack);
            Assert.False(NavigationService.CanGoForward);

            // From Deals back to Games: Games is the first entry, so nothing is left behind it and
            // Deals is now ahead.
            NavigationService.GoBack();

            Assert.Equal("Games", NavigationService.CurrentPagePath.FirstName);
            Assert.Equal(NavigationActions.Back, ActivePage.ArrivedBy);
            Assert.False(NavigationService.CanGoBack);
            Assert.True(NavigationService.CanGoForward);

            NavigationService.GoForward();

            Assert.Equal("Deals_Featured", NavigationService.CurrentPagePath.PageName);
            Assert.Equal(NavigationActions.Forward, ActivePage.ArrivedBy);
            Assert.True(NavigationService.CanGoBack);
            Assert.False(NavigationService.CanGoForward);
        }

        [Fact]
        public void NewNavigationAfterGoBack_DropsTheForwardHistory()
        {
            NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
            NavigationService.Navigate("Deals", "Deals_Featured", "Deals_Featured");
            NavigationService.GoBack();

            // Navigating from the Games entry replaces everything ahead of it, so Deals is dropped
            // and Booster follows Games.
            NavigationService.Navigate("Booster", "Booster_Boost", "Booster_Boost");

            Assert.Equal(NavigationActions.New, ActivePage.ArrivedBy);
            Assert.False(NavigationService.CanGoForward);
            NavigationService.GoBack();
            Assert.Equal("Games", NavigationService.CurrentPagePath.FirstName);
        }

        [Fact]
        public void GoBackThatThePageRefuses_LeavesTheHistoryAsItWas()
        {
            NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
            NavigationService.Navigate("Deals", "Deals_Featured", "Deals_Featured");
            // The Deals page now answers false when asked to confirm leaving.
            ActivePage.IsLeavingRefused = true;

            // Prism asks the current page through ConfirmNavigationRequest, and a false
            // continuation cancels the step, so the page, the journal position and the flags stay
            // as before.
            NavigationService.GoBack();

            Assert.Equal("Deals", NavigationService.CurrentPagePath.FirstName);
            Assert.True(NavigationService.CanGoBack);
            Assert.False(NavigationService.CanGoForward);
        }

        [Fact]
        public void NavigateByPageName_KeepsTheFirstAndSecondNamesOfTheCurrentPage()
        {
            // With no current page there are no first and second names to reuse, so this call
            // throws.
            Assert.Throws<Exception>(() => NavigationService.Navigate("Games_Detail"));

            NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
            NavigationService.Navigate("Games_Detail");

            var path = NavigationService.CurrentPagePath;
            Assert.Equal("Games", path.FirstName);
            Assert.Equal("Games_MyGames", path.SecondName);
            Assert.Equal("Games_Detail", path.PageName);
        }

        private TestPage ActivePage
        {
            // SingleActiveRegion holds at most one active view; Single also fails if none is
            // active.
            get { return (TestPage)_mainRegion.ActiveViews.Single(); }
        }

        private static IRegion CreateRegion(string name, IServiceLocator locator)
        {
            var region = new SingleActiveRegion { Name = name };
            region.NavigationService = new RegionNavigationService(locator,
                new RegionNavigationContentLoader(locator), new MelraZoRegionNavigationJournal());
            return region;
        }

        /// <summary>
        /// Makes a new page for every navigation target, as MEF does for the NonShared pages.
        /// </summary>
        private class PageLocator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key)
            {
                // Only a keyless request is refused, with the requested type's name as the
                // message; any keyed request returns a page.
                if (key == null)
                {
                    throw new InvalidOperationException(serviceType.Name);
                }
                // The key is not checked, so this locator hands out a new TestPage on every call,
                // whatever the target name.
                return new TestPage();
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return Enumerable.Empty<object>();
            }
        }

        private class TestPage : PageBase
        {
            public NavigationActions ArrivedBy { get; private set; }

            public bool IsLeavingRefused { get; set; }

            public override void OnNavigatedTo(NavigationContext navigationContext)
            {
                // Records how the page was reached (New, Back or Forward), as read from the
                // navigation context.
                ArrivedBy = navigationContext.GetNavigationAction();
            }

            public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
            {
                // Called on the page being left; passing false cancels the navigation.
                continuationCallback(!IsLeavingRefused);
            }
        }
    }
}
