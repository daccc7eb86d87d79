/*
 * Static entry point for the app's region navigation. Initialize sets a region manager, the main
 * content region, and four navigation-bar and toolbar regions. Main-region navigation builds a
 * three-part PagePath (first name, second name, page name) and requests its URI. The names come
 * either from the caller or, for the first two, from the current journal entry. Back, forward and
 * refresh go through the main region's journal. After each completed navigation the class
 * publishes navigation and can-go-back/forward events through EventService, and after clearing
 * history it publishes the matching can-go value. Views of regions removed from the manager are
 * released.
 */
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Events;

namespace MelraZo.Common.Navigation
{
    public static class NavigationService
    {
        #region IRegionProperties

        /// <summary>
        /// Set by Initialize and shared by all members; nothing in this class resets them.
        /// </summary>
        private static IRegionManager _regionManager;
        private static IRegion _mainRegion;
        private static IRegion _firstNavigationBarRegion;
        private static IRegion _secondNavigationBarRegion;
        private static IRegion _firstToolbarRegion;
        private static IRegion _secondToolbarRegion;

        #endregion

        #region Properties

        #region MainRegion

        /// <summary>
        /// Parses the current journal entry's URI back into a PagePath. Returns null before the
        /// first main-region navigation.
        /// </summary>
        public static PagePath CurrentPagePath
        {
            get
            {
                CheckIsInitialized();
                var currentEntry = _mainRegion.NavigationService.Journal.CurrentEntry;
                if (currentEntry == null)
                {
                    return null;
                }
                return PagePath.FromUri(currentEntry.Uri);
            }
        }

        public static IRegionNavigationJournalEntry CurrentPageEntry
        {
            get
            {
                CheckIsInitialized();
                return _mainRegion.NavigationService.Journal.CurrentEntry;
            }
        }

        /// <summary>
        /// The first active view of the main region, or null when no page is active.
        /// </summary>
        public static object CurrentPage
        {
            get
            {
                CheckIsInitialized();
                if (_mainRegion.ActiveViews.Any())
                {
                    return _mainRegion.ActiveViews.First();
                }
                return null;
            }
        }

        public static bool CanGoBack
        {
            get
            {
                CheckIsInitialized();
                return _mainRegion.NavigationService.Journal.CanGoBack;
            }
        }

        public static bool CanGoForward
        {
            get
            {
                CheckIsInitialized();
                return _mainRegion.NavigationService.Journal.CanGoForward;
            }
        }

        /// <summary>
        /// Uses the same checks as Refresh: true when the active view or its DataContext implements
        /// IPageRefresh, and false when there is no active view.
        /// </summary>
        public static bool CanRefresh
        {
            get
            {
                CheckIsInitialized();
                var currentView = _mainRegion.ActiveViews.FirstOrDefault();
                if (currentView is IPageRefresh)
                {
                    return true;
                }
                if (currentView is FrameworkElement && (currentView as FrameworkElement).DataContext is IPageRefresh)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #endregion

        #region Intialize

        /// <summary>
        /// Subscribes to the manager's region collection so views of removed regions are released.
        /// Also subscribes to the main region's navigation events. The bar and toolbar regions are
        /// only stored, for use by the Set methods.
        /// </summary>
        public static void Initialize(IRegionManager regionManager, IRegion mainRegion, IRegion firstNavigationBarRegion,
            IRegion secondNavigationBarRegion, IRegion firstToolbarRegion, IRegion secondToolbarRegion)
        {
            _regionManager = regionManager;
            _regionManager.Regions.CollectionChanged += Regions_CollectionChanged;

            _mainRegion = mainRegion;
            _mainRegion.NavigationService.Navigated += NavigationService_Navigated;
            _mainRegion.NavigationService.Navigating += NavigationService_Navigating;
            _mainRegion.NavigationService.NavigationFailed += NavigationService_NavigationFailed;

            _firstNavigationBarRegion = firstNavigationBarRegion;
            _secondNavigationBarRegion = secondNavigationBarRegion;
            _firstToolbarRegion = firstToolbarRegion;
            _secondToolbarRegion = secondToolbarRegion;
        }

        #endregion

        #region Set

        /// <summary>
        /// Requests navigation of the bar region by page name without a callback, so a failed
        /// navigation is not reported here.
        /// </summary>
        public static void SetFirstNavigationBar(string pageName)
        {
            _firstNavigationBarRegion.RequestNavigate(pageName);
        }

        public static void SetSecondNavigationBar(string pageName)
        {
            _secondNavigationBarRegion.RequestNavigate(pageName);
        }

        public static void SetFirstToolbar(string pageName)
        {
            _firstToolbarRegion.RequestNavigate(pageName);
        }

        /// <summary>
        /// The callback only logs a failure, with the page name and the error, through LogService.
        /// </summary>
        public static void SetSecondToolbar(string pageName)
        {
            _secondToolbarRegion.RequestNavigate(pageName, delegate(NavigationResult result)
            {
                if (result.Result == false)
                {
                    LogService.Error(string.Format("SetSecondToolbar failed, pageName={0}.\r\n{1}", pageName, result.Error), "SetSecondToolbar");
                }
            });
        }

        #endregion

        #region SetWidget

        /// <summary>
        /// Navigates any region by its registered name through the region manager, so it also
        /// covers regions not passed to Initialize.
        /// </summary>
        public static void SetWidget(string regionName, string pageName)
        {
            _regionManager.RequestNavigate(regionName, pageName);
        }

        public static void SetWidget(string regionName, string pageName, NavigationParameters navigationParameters)
        {
            _regionManager.RequestNavigate(regionName, pageName, navigationParameters);
        }

        #endregion

        #region Navigate

        /// <summary>
        /// Keeps the current first and second names and swaps only the page name. For example, an
        /// entry for F, S, P1 with pageName P2 navigates to F, S, P2. Throws when the journal has
        /// no current entry, so the first navigation must use an overload that takes all three
        /// names.
        /// </summary>
        public static void Navigate(string pageName)
        {
            CheckIsInitialized();

            var entry = _mainRegion.NavigationService.Journal.CurrentEntry;
            if (entry == null)
            {
                throw new Exception("First navigation must specified first and seond path.");
            }

            var path = PagePath.FromUri(entry.Uri);
            var newPath = new PagePath(path.FirstName, path.SecondName, pageName);

            _mainRegion.RequestNavigate(newPath.ToUri());
        }

        /// <summary>
        /// Builds the path directly from all three names, so it works even with an empty journal.
        /// </summary>
        public static void Navigate(string firstName, string secondName, string pageName)
        {
            CheckIsInitialized();

            var path = new PagePath(firstName, secondName, pageName);
            _mainRegion.RequestNavigate(path.ToUri());
        }

        /// <summary>
        /// The remaining overloads repeat these two patterns, differing only in whether a
        /// completion callback, navigation parameters or both are passed to RequestNavigate.
        /// </summary>
        public static void Navigate(string pageName, Action<NavigationResult> navigationCallback)
        {
            CheckIsInitialized();

            var entry = _mainRegion.NavigationService.Journal.CurrentEntry;
            if (entry == null)
            {
                throw new Exception("First navigation must specified first and seond path.");
            }

            var path = PagePath.FromUri(entry.Uri);
            var newPath = new PagePath(path.FirstName, path.SecondName, pageName);

            _mainRegion.RequestNavigate(newPath.ToUri(), navigationCallback);
        }

        public static void Navigate(string firstName, string secondName, string pageName, Action<NavigationResult> navigationCallback)
        {
            CheckIsInitialized();

            var path = new PagePath(firstName, secondName, pageName);
            _mainRegion.RequestNavigate(path.ToUri(), navigationCallback);
        }

        public static void Navigate(string pageName, NavigationParameters navigationParameters)
        {
            CheckIsInitialized();

            var entry = _mainRegion.NavigationService.Journal.CurrentEntry;
            if (entry == null)
            {
                throw new Exception("First navigation must specified first and seond path.");
            }

            var path = PagePath.FromUri(entry.Uri);
            var newPath = new PagePath(path.FirstName, path.SecondName, pageName);

            _mainRegion.RequestNavigate(newPath.ToUri(), navigationParameters);
        }

        public static void Navigate(string firstName, string secondName, string pageName, NavigationParameters navigationParameters)
        {
            CheckIsInitialized();

            var path = new PagePath(firstName, secondName, pageName);
            _mainRegion.RequestNavigate(path.ToUri(), navigationParameters);
        }

        public static void Navigate(string pageName, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            CheckIsInitialized();

            var entry = _mainRegion.NavigationService.Journal.CurrentEntry;
            if (entry == null)
            {
                throw new Exception("First navigation must specified first and seond path.");
            }

            var path = PagePath.FromUri(entry.Uri);
            var newPath = new PagePath(path.FirstName, path.SecondName, pageName);

            _mainRegion.RequestNavigate(newPath.ToUri(), navigationCallback, navigationParameters);
        }

        public static void Navigate(string firstName, string secondName, string pageName, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            CheckIsInitialized();

            var path = new PagePath(firstName, secondName, pageName);
            _mainRegion.RequestNavigate(path.ToUri(), navigationCallback, navigationParameters);
        }

        #endregion

        #region GoBack, GoForward, Refresh

        /// <summary>
        /// Does nothing, rather than throwing, when the journal has no earlier entry.
        /// </summary>
        public static void GoBack()
        {
            CheckIsInitialized();

            if (_mainRegion.NavigationService.Journal.CanGoBack)
            {
                _mainRegion.NavigationService.Journal.GoBack();
            }
        }

        public static void GoForward()
        {
            CheckIsInitialized();

            if (_mainRegion.NavigationService.Journal.CanGoForward)
            {
                _mainRegion.NavigationService.Journal.GoForward();
            }
        }

        /// <summary>
        /// Refreshes the active main-region page. A page whose IsReloadForRefresh is true is
        /// reloaded through the extended journal, when the main journal implements it. Otherwise
        /// the page's own Refresh is called. With no active view, or when neither the view nor its
        /// DataContext implements IPageRefresh, nothing happens.
        /// </summary>
        public static void Refresh()
        {
            CheckIsInitialized();

            var journalEx = _mainRegion.NavigationService.Journal as IRegionNavigationJournalEx;
            var currentView = _mainRegion.ActiveViews.FirstOrDefault();
            if (currentView is IPageRefresh)
            {
                var pageRefresh = currentView as IPageRefresh;
                if (pageRefresh.IsReloadForRefresh)
                {
                    // Returning here skips the DataContext check, so a view reloaded through the
                    // journal never also has its DataContext refreshed.
                    if (journalEx != null)
                    {
                        journalEx.Refresh();
                        return;
                    }
                }
                else
                {
                    pageRefresh.Refresh();
                }
            }
            // Reached whenever the view did not return above. If a view and its DataContext both
            // implement IPageRefresh with IsReloadForRefresh false, both get Refresh called.
            if (currentView is FrameworkElement && (currentView as FrameworkElement).DataContext is IPageRefresh)
            {
                var pageRefresh = (currentView as FrameworkElement).DataContext as IPageRefresh;
                if (pageRefresh.IsReloadForRefresh)
                {
                    if (journalEx != null)
                    {
                        journalEx.Refresh();
                    }
                }
                else
                {
                    pageRefresh.Refresh();
                }
            }
        }

        #endregion

        #region ClearBack, ClearForward

        /// <summary>
        /// Trimming history needs the extended journal interface; with a plain journal nothing is
        /// cleared. CanGoBack is published either way, because clearing is not a navigation and so
        /// does not reach the Navigated handler.
        /// </summary>
        public static void ClearBack()
        {
            var journal = _mainRegion.NavigationService.Journal as IRegionNavigationJournalEx;
            if (journal != null)
            {
                journal.ClearBack();
            }
            EventService.GetEvent<NavigationCanGoBackChangedEvent>().Publish(CanGoBack);
        }

        /// <summary>
        /// Same as ClearBack for forward history, publishing CanGoForward.
        /// </summary>
        public static void ClearForward()
        {
            var journal = _mainRegion.NavigationService.Journal as IRegionNavigationJournalEx;
            if (journal != null)
            {
                journal.ClearForward();
            }
            EventService.GetEvent<NavigationCanGoForwardChangedEvent>().Publish(CanGoForward);
        }

        #endregion

        #region Event

        /// <summary>
        /// When regions are removed from the region manager, every view they still hold gets
        /// Release, as does each view's DataContext, wherever it implements IRelease. Other kinds
        /// of collection change are ignored.
        /// </summary>
        private static void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (IRegion region in e.OldItems)
                {
                    foreach (var view in region.Views)
                    {
                        if (view is IRelease)
                        {
                            (view as IRelease).Release();
                        }
                        if (view is FrameworkElement && (view as FrameworkElement).DataContext is IRelease)
                        {
                            ((view as FrameworkElement).DataContext as IRelease).Release();
                        }
                    }
                }
            }
        }

        private static void NavigationService_NavigationFailed(object sender, RegionNavigationFailedEventArgs e)
        {
            var path = PagePath.FromUri(e.Uri);
        }

        private static void NavigationService_Navigating(object sender, RegionNavigationEventArgs e)
        {
            var path = PagePath.FromUri(e.Uri);
        }

        /// <summary>
        /// Publishes the raw navigation arguments, then the journal's current CanGoBack and
        /// CanGoForward, so subscribers see the state after each completed main-region navigation.
        /// </summary>
        private static void NavigationService_Navigated(object sender, RegionNavigationEventArgs e)
        {
            EventService.GetEvent<NavigationChangedEvent>().Publish(e);
            EventService.GetEvent<NavigationCanGoBackChangedEvent>().Publish(CanGoBack);
            EventService.GetEvent<NavigationCanGoForwardChangedEvent>().Publish(CanGoForward);
        }

        #endregion

        /// <summary>
        /// Guards members that need the main region by checking only _mainRegion, which Initialize
        /// sets.
        /// </summary>
        private static void CheckIsInitialized()
        {
            if (_mainRegion == null)
            {
                throw new Exception("Not initialized");
            }
        }
    }
}
