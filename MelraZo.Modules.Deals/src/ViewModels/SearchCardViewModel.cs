/*
 * Backs a search card that looks up games by a key, holds the matches as GameViewModel items, and
 * lets the user move a selection over them and open one. Search fills Items asynchronously and
 * raises SearchStarted and SearchCompleted. It uses _searchCode so that only the newest search can
 * publish results or end the searching state, and Stop and Clear cancel a search by changing that
 * code. Both commands guard themselves with a busy flag and call CloseInteraction before
 * navigating. Selection calls such as SelectNext and ExecuteCurrentSelection drive the same detail
 * navigation through SelectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Language;
using Ixtelin.Toolkit.Controls;

namespace MelraZo.Modules.Deals.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF creates a new instance for every import, so each card keeps
    /// its own results and selection.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SearchCardViewModel : BindableBase, ISearchCard, IRelease
    {
        IDealsService _dealsService;

        ObservableCollection<GameViewModel> _items = new ObservableCollection<GameViewModel>();
        /// <summary>
        /// Identifies the newest search: Search stores DateTime.Now.Ticks here and Stop sets it to
        /// 0. A running search applies results or raises SearchCompleted only while this still
        /// equals the value it stored.
        /// </summary>
        long _searchCode;
        /// <summary>
        /// Key of the latest Search call, later sent as the "Key" parameter when SearchInDeals
        /// navigates.
        /// </summary>
        string _key;
        public bool IsSearching
        {
            get { return _isSearching; }
        }
        bool _isSearching;
        public int ResultCount
        {
            get
            {
                return _items.Count;
            }
        }
        public string Title
        {
            get
            {
                return LanguageService.GetText("Deals", TextCases.None);
            }
        }
        public ObservableCollection<GameViewModel> Items
        {
            get
            {
                return _items;
            }
        }

        #region SelectedIndex
        public const string SelectedIndexPropertyName = "SelectedIndex";

        /// <summary>
        /// -1 means no item is selected; the Select methods only move it within 0 to Items.Count -
        /// 1, and ClearSelection puts it back to -1.
        /// </summary>
        int _selectedIndex = -1;

        /// <summary>
        /// Optional callback that both commands invoke, when set, before they navigate.
        /// </summary>
        public Action CloseInteraction
        {
            get { return _closeInteraction; }
            set { _closeInteraction = value; }
        }
        Action _closeInteraction;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Returning early on an unchanged value avoids raising PropertyChanged when
                // nothing changed.
                if (_selectedIndex == value)
                {
                    return;
                }

                _selectedIndex = value;
                OnPropertyChanged(SelectedIndexPropertyName);
            }
        }
        #endregion

        #region SearchCompleted
        public event System.EventHandler SearchCompleted;
        // SearchCompleted Event

        void OnSearchCompleted()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            System.EventHandler ev = SearchCompleted;
            if (null != ev)
            {
                ev(this, EventArgs.Empty);
            }
        }
        #endregion

        #region SearchStarted
        public event System.EventHandler SearchStarted;
        // SearchStarted Event

        void OnSearchStarted()
        {
            System.EventHandler ev = SearchStarted;
            if (null != ev)
            {
                ev(this, EventArgs.Empty);
            }
        }
        #endregion

        #region SearchInDeals
        public const string IsDuringSearchInDealsPropertyName = "IsDuringSearchInDeals";
        // SearchInDeals DataBinding

        public bool IsDuringSearchInDeals
        {
            get { return _isDuringSearchInDeals; }
        }
        bool _isDuringSearchInDeals = false;


        /// <summary>
        /// Created lazily on first read; CanSearchInDeals disables it while an earlier execution is
        /// still inside SearchInDeals.
        /// </summary>
        public System.Windows.Input.ICommand SearchInDealsCommand
        {
            get
            {
                if (_searchInDealsCommand == null)
                {
                    _searchInDealsCommand = new DelegateCommand(SearchInDeals, CanSearchInDeals);
                }
                return _searchInDealsCommand;
            }
        }
        DelegateCommand _searchInDealsCommand;
        void SearchInDeals()
        {
            try
            {
                // Setting the busy flag first raises CanExecuteChanged, so bound controls disable
                // the command during navigation; the finally block clears the flag even if
                // navigation throws.
                SetIsDuringSearchInDeals(true);

                if (_closeInteraction != null)
                {
                    _closeInteraction();
                }

                NavigationParameters navigationParameters = new NavigationParameters();
                // Sends the key of the most recent Search call, not a command parameter, to the
                // all-games page.
                navigationParameters.Add("Key", _key);

                MelraZo.Common.Navigation.NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_AllGames", navigationParameters);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, and finally still re-enables the
                // command.
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringSearchInDeals(false);
            }
        }
        bool CanSearchInDeals()
        {
            return !_isDuringSearchInDeals;
        }
        void SetIsDuringSearchInDeals(bool isDuring)
        {
            _isDuringSearchInDeals = isDuring;
            RaiseSearchInDealsCanExecuteChanged();
            OnPropertyChanged(IsDuringSearchInDealsPropertyName);
        }
        void RaiseSearchInDealsCanExecuteChanged()
        {
            if (_searchInDealsCommand != null)
            {
                _searchInDealsCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion



        #region NavigateToGameDetail
        public const string IsDuringNavigateToGameDetailPropertyName = "IsDuringNavigateToGameDetail";
        // NavigateToGameDetail DataBinding

        public bool IsDuringNavigateToGameDetail
        {
            get { return _isDuringNavigateToGameDetail; }
        }
        bool _isDuringNavigateToGameDetail = false;


        public System.Windows.Input.ICommand NavigateToGameDetailCommand
        {
            get
            {
                if (_navigateToGameDetailCommand == null)
                {
                    // The parameter is the chosen GameViewModel; CanNavigateToGameDetail ignores
                    // it and checks only the busy flag.
                    _navigateToGameDetailCommand = new DelegateCommand<GameViewModel>(NavigateToGameDetail, CanNavigateToGameDetail);
                }
                return _navigateToGameDetailCommand;
            }
        }
        DelegateCommand<GameViewModel> _navigateToGameDetailCommand;
        void NavigateToGameDetail(GameViewModel c)
        {
            try
            {
                SetIsDuringNavigateToGameDetail(true);

                if (_closeInteraction != null)
                {
                    _closeInteraction();
                }

                // If the detail page already shows this game, nothing is navigated: for example,
                // with the page's GameID at 42 and c.Game.ID 42 the method returns, and finally
                // still clears the busy flag. The stored GameID is cast to long before the
                // comparison.
                if (MelraZo.Common.Navigation.NavigationService.CurrentPagePath.PageName == "Deals_GameDetail")
                {
                    var parameters = MelraZo.Common.Navigation.NavigationService.CurrentPageEntry.Parameters;
                    if (parameters["GameID"] != null && (long)parameters["GameID"] == c.Game.ID)
                    {
                        return;
                    }
                }

                NavigationParameters navigationParameters = new NavigationParameters();
                // A game with a Url opens the general page with that Url and IsAddRegion set to
                // false; otherwise the game detail page opens by GameID.
                if (!string.IsNullOrEmpty(c.Game.Url))
                {
                    navigationParameters.Add("Url", c.Game.Url);
                    navigationParameters.Add("IsAddRegion", false);

                    MelraZo.Common.Navigation.NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GeneralPage", navigationParameters);
                }
                else
                {
                    navigationParameters.Add("GameID", c.Game.ID);

                    MelraZo.Common.Navigation.NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GameDetail", navigationParameters);
                }
                return;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringNavigateToGameDetail(false);
            }
        }
        bool CanNavigateToGameDetail(GameViewModel c)
        {
            return !_isDuringNavigateToGameDetail;
        }
        void SetIsDuringNavigateToGameDetail(bool isDuring)
        {
            _isDuringNavigateToGameDetail = isDuring;
            RaiseNavigateToGameDetailCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToGameDetailPropertyName);
        }
        void RaiseNavigateToGameDetailCanExecuteChanged()
        {
            if (_navigateToGameDetailCommand != null)
            {
                _navigateToGameDetailCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion


        [ImportingConstructor]
        public SearchCardViewModel(IDealsService dealsService)
        {
            _dealsService = dealsService;
        }
        /// <summary>
        /// Stops a running search first so its pending results are dropped, then empties the list;
        /// SelectedIndex keeps its value.
        /// </summary>
        public void Clear()
        {
            if (_isSearching)
            {
                Stop();
            }
            _items.Clear();
        }
        /// <summary>
        /// Unlike Clear, only cancels a running search and keeps the current items.
        /// </summary>
        public void Release()
        {
            if (_isSearching)
            {
                Stop();
            }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Being async void, callers cannot await it, so all exceptions are caught and logged here.
        /// Example: Search("a") stores ticks T1, then Search("ab") stores T2 before the first
        /// returns. When the first await finishes, _searchCode is T2, so its games are dropped and
        /// its finally leaves the searching state to the second call.
        /// </summary>
        public async void Search(String key)
        {
            long searchCode = _searchCode = DateTime.Now.Ticks;
            _key = key;
            try
            {
                // SearchStarted fires only on the move from idle to searching, so a search
                // replacing one still running does not raise it again.
                if (!_isSearching)
                {
                    _isSearching = true;

                    OnSearchStarted();
                }

                // Items are cleared before the await, so the list stays empty while results load.
                _items.Clear();
                List<Game> gameList = await _dealsService.GetGamesAsync(key, 0, 4);
                if (_searchCode == searchCode)
                {
                    foreach (Game d in gameList)
                    {
                        GameViewModel c = new GameViewModel(d);
                        _items.Add(c);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Only the newest search resets the flag and raises SearchCompleted; a search that
                // was replaced, or stopped by setting the code to 0, ends without raising it.
                if (_searchCode == searchCode)
                {
                    _isSearching = false;
                    OnSearchCompleted();
                }
            }
        }
        /// <summary>
        /// Once the code is 0, an awaiting Search finds a mismatch when it resumes, so it discards
        /// its results and skips SearchCompleted.
        /// </summary>
        public void Stop()
        {
            _searchCode = 0;
            _isSearching = false;
        }

        /// <summary>
        /// Stops at the last item instead of wrapping, and with no selection moves to 0. Example:
        /// with 3 items, index 2 stays 2.
        /// </summary>
        public void SelectNext()
        {
            if (_items.Count == 0)
            {
                return;
            }
            if (_selectedIndex < _items.Count - 1)
            {
                this.SelectedIndex++;
            }
        }

        /// <summary>
        /// Stops at the first item; with no selection (-1) the index stays -1, because the check
        /// needs an index above 0.
        /// </summary>
        public void SelectPrevious()
        {
            if (_items.Count == 0)
            {
                return;
            }
            if (_selectedIndex > 0)
            {
                this.SelectedIndex--;
            }
        }

        /// <summary>
        /// Jumps to the last item, e.g. index 3 for four items.
        /// </summary>
        public void SelectLast()
        {
            if (_items.Count == 0)
            {
                return;
            }
            this.SelectedIndex = _items.Count - 1;
        }

        public void ClearSelection()
        {
            if (_selectedIndex != -1)
            {
                this.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Range-checked because SelectedIndex is not reset when Items changes. Calls
        /// NavigateToGameDetail directly, so the command's CanExecute is not consulted, though the
        /// method still sets and clears its busy flag.
        /// </summary>
        public void ExecuteCurrentSelection()
        {
            if (_selectedIndex >= 0 && _selectedIndex < this.Items.Count)
            {
                GameViewModel sc = this.Items[_selectedIndex];

                NavigateToGameDetail(sc);
            }
        }
    }
}
