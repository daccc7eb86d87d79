/*
 * Drives the top-level navigation bar. It holds a fixed list of five marks and a selected mark,
 * and a user change to that selection starts a navigation. A sync path does the opposite: it moves
 * the selection to match navigation done elsewhere. When the view is navigated to, the selection
 * is matched to the current page path and a UI-thread subscription to navigation-changed events
 * starts; leaving the view drops that subscription. The sync path raises a flag around its
 * assignment of SelectedMark so that the setter does not navigate a second time. A
 * background-thread subscription pushes a notification count onto the Rewards mark through the
 * application dispatcher.
 */
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Events;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Events;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Ixtelin.Toolkit.Common;
using SP=Microsoft.Practices.ServiceLocation;
using System.Windows;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// With a non-shared creation policy, each import gets a new instance, so each instance builds
    /// its own marks and makes its own subscriptions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FirstNavigationBarViewModel : BindableBase, INavigationAware
    {
        //------------------------------------------------------------------------------
        [ImportingConstructor]
        public FirstNavigationBarViewModel()
        {
            // Both arguments are the same string. Each mark's PageName must equal a name tested in
            // NavigateTo and a page path's FirstName, or selecting it and syncing to it do
            // nothing.
            _marks.Add(new NavigationMark("Games", "Games"));
            _marks.Add(new NavigationMark("Deals", "Deals"));
            _marks.Add(new NavigationMark("Gamecaster", "Gamecaster"));
            _marks.Add(new NavigationMark("Booster", "Booster"));
            // The Rewards mark is also kept in a field so the count handler can update it without
            // searching the collection.
            _rewardsMark = new NavigationMark("Rewards", "Rewards");
            _marks.Add(_rewardsMark);

            // The count subscription is skipped in the designer. It is delivered on a background
            // thread, which is why its handler goes through the dispatcher.
            if (DesignerHelper.IsDesignMode == false)
            {
                MelraZo.Common.Events.EventService.GetEvent<DealsRewardsNotificationCountChangedEvent>().Subscribe(OnDealsRewardsNotificationCountChanged, ThreadOption.BackgroundThread);
            }
        }

        /// <summary>
        /// True only while SetSelectedMarkInner is assigning SelectedMark; NavigateTo returns early
        /// whenever it is set.
        /// </summary>
        private bool _isNavigationDisabled;
        //------------------------------------------------------------------------------
        private NavigationMark _rewardsMark;
        public const string MarksPropertyName = "Marks";
        private ObservableCollection<NavigationMark> _marks = new ObservableCollection<NavigationMark>();
        /// <summary>
        /// Gets the Marks property.
        /// </summary>
        public ObservableCollection<NavigationMark> Marks
        {
            get { return _marks; }
        }

        public const string SelectedMarkPropertyName = "SelectedMark";
        private NavigationMark _selectedMark;
        /// <summary>
        /// Sets and gets the SelectedMark property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public NavigationMark SelectedMark
        {
            get { return _selectedMark; }
            set
            {
                // Reassigning the current mark neither raises PropertyChanged nor navigates again.
                if (_selectedMark == value)
                {
                    return;
                }

                _selectedMark = value;
                OnPropertyChanged(SelectedMarkPropertyName);

                // Navigation runs after the change notification and is skipped when the assignment
                // comes from SetSelectedMarkInner.
                NavigateTo(value);
            }
        }

        //------------------------------------------------------------------------------
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Pairs with the subscription made in OnNavigatedTo, so a view that has been left
            // stops reacting to navigation events.
            MelraZo.Common.Events.EventService.GetEvent<NavigationChangedEvent>().Unsubscribe(OnNavigatioinChangedEvent);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the region reuse this instance for every navigation request
            // rather than creating another.
            return true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var pagePath = NavigationService.CurrentPagePath;
            // With no current page path, the selection keeps whatever value it had.
            if (pagePath != null)
            {
                SetSelectedMarkInner(pagePath);
            }

            // Subscribes after the initial sync and on the UI thread, because the handler sets a
            // bound property.
            MelraZo.Common.Events.EventService.GetEvent<NavigationChangedEvent>().Subscribe(OnNavigatioinChangedEvent, ThreadOption.UIThread);
        }

        //------------------------------------------------------------------------------
        private void NavigateTo(NavigationMark mark)
        {
            // A null selection, such as a cleared list selection, navigates nowhere.
            if (mark == null)
            {
                return;
            }

            if (_isNavigationDisabled)
            {
                return;
            }

            var pageName = mark.PageName;
            // Each branch passes the mark's page name plus a fixed second-level name given twice;
            // for example, "Deals" gives ("Deals", "Deals_Featured", "Deals_Featured"). A name
            // matching no branch does nothing.
            if (pageName == "Games")
            {
                NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames");
            }
            else if (pageName == "Deals")
            {
                NavigationService.Navigate("Deals", "Deals_Featured", "Deals_Featured");
            }
            else if (pageName == "Gamecaster")
            {
                NavigationService.Navigate("Gamecaster", "Gamecaster_InGame", "Gamecaster_InGame");
            }
            else if (pageName == "Booster")
            {
                NavigationService.Navigate("Booster", "Booster_Boost", "Booster_Boost");
            }
            else if (pageName == "Rewards")
            {
                NavigationService.Navigate("Rewards", "Rewards_Achievements", "Rewards_Achievements");
            }
        }

        private void SetSelectedMarkInner(PagePath pagePath)
        {
            // If the selection already matches, return at once; this avoids toggling the flag and
            // raising notifications.
            if (_selectedMark != null && _selectedMark.PageName == pagePath.FirstName)
            {
                return;
            }

            try
            {
                // The flag is set before the assignment so the setter's NavigateTo sees it and
                // returns. The finally block clears it on the early return inside the loop and
                // also if a PropertyChanged handler throws.
                _isNavigationDisabled = true;

                foreach (var mark in _marks)
                {
                    // The first mark whose PageName equals the path's FirstName wins; for example,
                    // a path whose FirstName is "Rewards" selects the Rewards mark. If none match,
                    // the selection is left unchanged.
                    if (mark.PageName == pagePath.FirstName)
                    {
                        SelectedMark = mark;
                        return;
                    }
                }
            }
            finally
            {
                _isNavigationDisabled = false;
            }
        }

        private void OnNavigatioinChangedEvent(Microsoft.Practices.Prism.Regions.RegionNavigationEventArgs e)
        {
            // Only the first segment of the parsed path is used to pick a mark.
            var pagePath = PagePath.FromUri(e.Uri);
            SetSelectedMarkInner(pagePath);
        }

        private void OnDealsRewardsNotificationCountChanged(int notificationCount)
        {
            // Moves to the UI dispatcher because the event arrives on a background thread;
            // BeginInvoke queues the update without waiting for it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {                
                _rewardsMark.NotificationCount = notificationCount;
            }));
        }

    }
}
