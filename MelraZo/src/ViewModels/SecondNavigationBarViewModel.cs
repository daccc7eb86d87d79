/*
 * Backs a second-level navigation bar: it keeps a list of marks for the current top-level section,
 * tracks which mark is selected, and exposes back, forward and go-to-mark commands. Each command
 * sets an in-progress flag, calls NavigationService, logs any exception and clears the flag, so
 * the command is disabled while its call runs. When the view is navigated to, the marks are
 * rebuilt from the current page path and three navigation events are subscribed on the UI thread.
 * Those events rebuild the marks or re-query the back and forward commands, and leaving the view
 * removes the subscriptions. ResetMarks sets _isNavigationDisabled while it changes the list or
 * the selection, and NavigateInner does nothing while that flag is set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// With a non-shared creation policy, MEF builds a separate instance of this view model for
    /// each import rather than reusing one.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SecondNavigationBarViewModel : Microsoft.Practices.Prism.Mvvm.BindableBase, INavigationAware
    {
        [ImportingConstructor]
        public SecondNavigationBarViewModel()
        {
        }

        #region Public Properties

        /// <summary>
        /// Exposes the same collection instance for its whole life; ResetMarks clears and refills
        /// it in place, so no change notification is raised for this property itself.
        /// </summary>
        public ObservableCollection<NavigationMark> Marks
        {
            get { return _marks; }
        }

        public const string MarksPropertyName = "Marks";
        private ObservableCollection<NavigationMark> _marks = new ObservableCollection<NavigationMark>();

        /// <summary>
        /// Raises change notification only when a different reference is assigned; setting the same
        /// mark again is ignored.
        /// </summary>
        public NavigationMark SelectedMark
        {
            get { return _selectedMark; }
            set
            {
                if (_selectedMark == value)
                    return;
                _selectedMark = value;
                OnPropertyChanged(SelectedMarkPropertyName);
            }
        }

        public const string SelectedMarkPropertyName = "SelectedMark";
        private NavigationMark _selectedMark = null;

        #endregion

        #region GoBack

        public const string IsDuringGoBackPropertyName = "IsDuringGoBack";

        /// <summary>
        /// Read-only to callers; it changes only through SetIsDuringGoBack, which also re-queries
        /// the command.
        /// </summary>
        public bool IsDuringGoBack
        {
            get { return _isDuringGoBack; }
        }

        private bool _isDuringGoBack = false;

        /// <summary>
        /// Created on first read, so RaiseGoBackCanExecuteChanged has to allow the field to still
        /// be null.
        /// </summary>
        public ICommand GoBackCommand
        {
            get
            {
                if (_goBackCommand == null)
                {
                    _goBackCommand = new DelegateCommand(GoBack, CanGoBack);
                }
                return _goBackCommand;
            }
        }

        private DelegateCommand _goBackCommand = null;

        /// <summary>
        /// The flag is set before the service call and cleared in finally, so the command is
        /// disabled during the call and enabled again even if the call throws. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        private void GoBack()
        {
            try
            {
                SetIsDuringGoBack(true);
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(String.Format("{0}", ex));
            }
            finally
            {
                SetIsDuringGoBack(false);
            }
        }

        /// <summary>
        /// Needs both conditions: no back call already under way, and the service reporting that a
        /// back step exists.
        /// </summary>
        private bool CanGoBack()
        {
            return (!_isDuringGoBack && NavigationService.CanGoBack);
        }

        /// <summary>
        /// The flag is stored before CanExecuteChanged is raised, because CanGoBack reads the field
        /// when the command is re-queried.
        /// </summary>
        private void SetIsDuringGoBack(bool isDuring)
        {
            _isDuringGoBack = isDuring;
            RaiseGoBackCanExecuteChanged();
            OnPropertyChanged(IsDuringGoBackPropertyName);
        }

        private void RaiseGoBackCanExecuteChanged()
        {
            if (_goBackCommand != null)
            {
                _goBackCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region GoForward

        public const string IsDuringGoForwardPropertyName = "IsDuringGoForward";

        public bool IsDuringGoForward
        {
            get { return _isDuringGoForward; }
        }

        private bool _isDuringGoForward = false;

        public ICommand GoForwardCommand
        {
            get
            {
                if (_goForwardCommand == null)
                {
                    _goForwardCommand = new DelegateCommand(GoForward, CanGoForward);
                }
                return _goForwardCommand;
            }
        }

        private DelegateCommand _goForwardCommand = null;

        /// <summary>
        /// Same pattern as GoBack: flag on, service call only when CanGoForward is true, log any
        /// exception, flag off in finally.
        /// </summary>
        private void GoForward()
        {
            try
            {
                SetIsDuringGoForward(true);
                if (NavigationService.CanGoForward)
                {
                    NavigationService.GoForward();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(String.Format("{0}", ex));
            }
            finally
            {
                SetIsDuringGoForward(false);
            }
        }

        /// <summary>
        /// Needs no forward call under way and a forward step available in the service.
        /// </summary>
        private bool CanGoForward()
        {
            return (!_isDuringGoForward && NavigationService.CanGoForward);
        }

        private void SetIsDuringGoForward(bool isDuring)
        {
            _isDuringGoForward = isDuring;
            RaiseGoForwardCanExecuteChanged();
            OnPropertyChanged(IsDuringGoForwardPropertyName);
        }

        private void RaiseGoForwardCanExecuteChanged()
        {
            if (_goForwardCommand != null)
            {
                _goForwardCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region NavigateTo

        public const string IsDuringNavigateToPropertyName = "IsDuringNavigateTo";

        public bool IsDuringNavigateTo
        {
            get { return _isDuringNavigateTo; }
        }

        private bool _isDuringNavigateTo = false;

        public ICommand NavigateToCommand
        {
            get
            {
                if (_navigateToCommand == null)
                {
                    _navigateToCommand = new DelegateCommand<NavigationMark>(NavigateTo, CanNavigateTo);
                }
                return _navigateToCommand;
            }
        }

        private DelegateCommand<NavigationMark> _navigateToCommand = null;

        /// <summary>
        /// The flag covers the whole of NavigateInner, including a refresh or an ignored mark, and
        /// any exception is logged rather than passed on.
        /// </summary>
        private void NavigateTo(NavigationMark e)
        {
            try
            {
                SetIsDuringNavigateTo(true);
                NavigateInner(e);
            }
            catch (Exception ex)
            {
                LogService.Error(String.Format("{0}", ex));
            }
            finally
            {
                SetIsDuringNavigateTo(false);
            }
        }

        /// <summary>
        /// The mark argument is not checked here; a null mark passes and is ignored later by
        /// NavigateInner.
        /// </summary>
        private bool CanNavigateTo(NavigationMark e)
        {
            return (!_isDuringNavigateTo);
        }

        private void SetIsDuringNavigateTo(bool isDuring)
        {
            _isDuringNavigateTo = isDuring;
            RaiseNavigateToCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToPropertyName);
        }

        private void RaiseNavigateToCanExecuteChanged()
        {
            if (_navigateToCommand != null)
            {
                _navigateToCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// Removes the three handlers added in OnNavigatedTo, so events stop reaching this instance
        /// after the view is left.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            EventService.GetEvent<NavigationChangedEvent>().Unsubscribe(OnNavigatioinChangedEvent);
            EventService.GetEvent<NavigationCanGoBackChangedEvent>().Unsubscribe(OnNavigationCanGoBackChangedEvent);
            EventService.GetEvent<NavigationCanGoForwardChangedEvent>().Unsubscribe(OnNavigationCanGoForwardChangedEvent);
        }

        /// <summary>
        /// Returning true for every context lets any navigation request to this view reuse the
        /// existing instance instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Marks are rebuilt only when the service has a current path; with a null path the list
        /// and selection keep their old values.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            PagePath pagePath = NavigationService.CurrentPagePath;
            if (pagePath != null)
            {
                ResetMarks(pagePath);
            }

            // ThreadOption.UIThread delivers the handlers on the UI thread, which the bound
            // collection and command updates need.
            EventService.GetEvent<NavigationChangedEvent>().Subscribe(OnNavigatioinChangedEvent, ThreadOption.UIThread);
            EventService.GetEvent<NavigationCanGoBackChangedEvent>().Subscribe(OnNavigationCanGoBackChangedEvent, ThreadOption.UIThread);
            EventService.GetEvent<NavigationCanGoForwardChangedEvent>().Subscribe(OnNavigationCanGoForwardChangedEvent, ThreadOption.UIThread);

            // Re-queries both commands once, because the service's back and forward state may have
            // changed while this view was not subscribed.
            RaiseGoBackCanExecuteChanged();
            RaiseGoForwardCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds the marks from the URI in the event arguments rather than from
        /// NavigationService.CurrentPagePath.
        /// </summary>
        private void OnNavigatioinChangedEvent(RegionNavigationEventArgs e)
        {
            PagePath pagePath = PagePath.FromUri(e.Uri);
            ResetMarks(pagePath);
        }

        /// <summary>
        /// The bool payload is ignored; CanGoBack reads the current value from NavigationService
        /// itself.
        /// </summary>
        private void OnNavigationCanGoBackChangedEvent(bool value)
        {
            RaiseGoBackCanExecuteChanged();
        }

        private void OnNavigationCanGoForwardChangedEvent(bool value)
        {
            RaiseGoForwardCanExecuteChanged();
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Maps a mark's page name to a section, second name and page name triple and asks
        /// NavigationService to go there.
        /// </summary>
        private void NavigateInner(NavigationMark mark)
        {
            // Skips null marks and requests that arrive while ResetMarks is rebuilding the list or
            // changing the selection.
            if (null == mark || _isNavigationDisabled)
                return;

            PagePath pagePath = NavigationService.CurrentPagePath;
            if (pagePath != null)
            {
                // Choosing the mark that is already shown refreshes it instead. For example, with
                // path Deals/Deals_Wishlist and page Deals_Wishlist, choosing Deals_Wishlist calls
                // Refresh only if CanRefresh, then returns without navigating.
                if (mark.PageName == pagePath.SecondName && mark.PageName == pagePath.PageName)
                {
                    if (NavigationService.CanRefresh)
                    {
                        NavigationService.Refresh();
                    }
                    return;
                }
            }

            // Each case passes the mark name as both the second name and the page name, and the
            // first segment before the underscore as the section.
            switch (mark.PageName)
            {
                #region Games

                case "Games_MyGames":                   
                    NavigationService.Navigate("Games", "Games_MyGames", "Games_MyGames"); break;

                #endregion

                #region Deals

                case "Deals_Featured":
                    NavigationService.Navigate("Deals", "Deals_Featured", "Deals_Featured"); break;
                case "Deals_Exclusives":
                    NavigationService.Navigate("Deals", "Deals_Exclusives", "Deals_Exclusives"); break;
                case "Deals_AllGames":
                    NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_AllGames"); break;
                case "Deals_Recommended":
                    NavigationService.Navigate("Deals", "Deals_Recommended", "Deals_Recommended"); break;
                case "Deals_Wishlist":
                    NavigationService.Navigate("Deals", "Deals_Wishlist", "Deals_Wishlist"); break;
                case "Rewards_Achievements":
                    NavigationService.Navigate("Rewards", "Rewards_Achievements", "Rewards_Achievements"); break;

                #endregion

                #region GameCaster

                case "Gamecaster_InGame":
                    NavigationService.Navigate("Gamecaster", "Gamecaster_InGame", "Gamecaster_InGame"); break;
                case "Gamecaster_Media":
                    NavigationService.Navigate("Gamecaster", "Gamecaster_Media", "Gamecaster_Media"); break;
                case "Gamecaster_ShortcutKeys":
                    NavigationService.Navigate("Gamecaster", "Gamecaster_ShortcutKeys", "Gamecaster_ShortcutKeys"); break;

                #endregion

                #region Booster

                case "Booster_Boost":
                    NavigationService.Navigate("Booster", "Booster_Boost", "Booster_Boost"); break;
                case "Booster_MyRIG":
                    NavigationService.Navigate("Booster", "Booster_MyRIG", "Booster_MyRIG"); break;
                   
                #endregion

                // Page names with no case here are ignored without navigating or logging.
                default:
                   break;
            }
        }

        #endregion

        #region Update Session

        /// <summary>
        /// Remembers the section whose marks are loaded, so the list is rebuilt only when the
        /// section changes.
        /// </summary>
        private string _currentFirstName;
        /// <summary>
        /// True only while ResetMarks runs, and always reset in its finally block.
        /// </summary>
        private bool _isNavigationDisabled = false;

        /// <summary>
        /// Loads the marks for pagePath.FirstName and selects the mark whose PageName equals
        /// pagePath.SecondName.
        /// </summary>
        private void ResetMarks(PagePath pagePath)
        {
            // Returns at once when the section is unchanged and the selected mark already matches;
            // for example, at Deals with Deals_Featured selected, a path of Deals/Deals_Featured
            // changes nothing.
            if (_currentFirstName == pagePath.FirstName && null != _selectedMark && _selectedMark.PageName == pagePath.SecondName)
                return;

            try
            {
                _isNavigationDisabled = true;

                // Moving from Deals to Booster clears the five Deals marks and adds the two
                // Booster marks; staying in Deals keeps the list and only the selection step below
                // runs.
                if (_currentFirstName != pagePath.FirstName)
                {
                    _currentFirstName = pagePath.FirstName;
                    NavigationMark[] temp;
                    switch (pagePath.FirstName)
                    {
                        case "Games":           temp = new NavigationMark[] { new NavigationMark("Games_MyGames", "Games_MyGames") }; break;     
                        case "Deals":           temp = new NavigationMark[] { new NavigationMark("Deals_Featured", "Deals_Featured"), new NavigationMark("Deals_Exclusives", "Deals_Exclusives"), new NavigationMark("Deals_AllGames", "Deals_AllGames"), new NavigationMark("Deals_Recommended", "Deals_Recommended"), new NavigationMark("Deals_Wishlist", "Deals_Wishlist") }; break;
                        case "Gamecaster":      temp = new NavigationMark[] { new NavigationMark("Gamecaster_Ingame", "Gamecaster_InGame"), new NavigationMark("Gamecaster_Media", "Gamecaster_Media"), new NavigationMark("Gamecaster_ShortcutKeys", "Gamecaster_ShortcutKeys")}; break;
                        case "Booster":         temp = new NavigationMark[] { new NavigationMark("Booster_Boost", "Booster_Boost"), new NavigationMark("Booster_MyRIG", "Booster_MyRIG") }; break;
                        case "Rewards":         temp = new NavigationMark[] { new NavigationMark("Rewards_Achievements", "Rewards_Achievements") }; break;
                        // An unknown section stores its name and leaves an empty list, so no mark
                        // can be selected for it.
                        default:                temp = new NavigationMark[0]; break;
                    }
                    // The collection is cleared and refilled item by item rather than replaced, so
                    // views bound to Marks keep the same instance.
                    _marks.Clear();
                    foreach (var mark in temp)
                    {
                        _marks.Add(mark);
                    }
                }

                // Searches the current list for the mark whose PageName equals the path's second
                // name. When nothing matches, SelectedMark keeps its earlier value, which may be a
                // mark from the previous section.
                if (null == _selectedMark || _selectedMark.PageName != pagePath.SecondName)
                {
                    foreach(var obj in _marks)
                    {
                        if (obj.PageName == pagePath.SecondName)
                        {
                            SelectedMark = obj;
                            break;
                        }
                    }
                }
            }
            finally
            {
                // Clearing the flag in finally lets NavigateInner work again even if rebuilding
                // the marks throws.
                _isNavigationDisabled = false;
            }
        }

        #endregion
    }
}
