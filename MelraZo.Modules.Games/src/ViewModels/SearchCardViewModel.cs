/*
 * Backs the games section of a search card. Search matches the key case-insensitively as a
 * substring of each game's name and nickname, and keeps at most the first four matches as GameItem
 * entries in Items. A search code stamped from the clock ties SearchStarted and SearchCompleted to
 * the latest call, and Stop or Clear invalidate it. SelectedIndex moves through Items step by
 * step, and ExecuteCurrentSelection or NavigateToGameDetailCommand close the search interaction
 * and open the game's dashboard page.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MelraZo.Modules.Games.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SearchCardViewModel : BindableBase, ISearchCard, IRelease
    {
        private IGamesService _gamesService;

        /// <summary>
        /// Identifies the current search. It is 0 after Stop, so a superseded search neither fills
        /// Items nor reports completion.
        /// </summary>
        private long _searchCode;
        private bool _isSearching;
        private ObservableCollection<GameItem> _items = new ObservableCollection<GameItem>();
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Assigned by the host and invoked before navigating, so the search UI is dismissed first.
        /// </summary>
        private Action _closeInteraction;

        #region SelectedIndex

        public const string SelectedIndexPropertyName = "SelectedIndex";


        #endregion

        [ImportingConstructor]
        public SearchCardViewModel(IGamesService gamesService)
        {
            this._gamesService = gamesService;
        }

        #region Properties

        /// <summary>
        /// True from the first Search until its completion or Stop. It raises no change
        /// notification.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
        }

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
                return LanguageService.GetText("Games", TextCases.Title);
            }
        }

        public ObservableCollection<GameItem> Items
        {
            get { return this._items; }
        }
        public Action CloseInteraction
        {
          get { return _closeInteraction; }
          set { _closeInteraction = value; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { if (_selectedIndex != value) { _selectedIndex = value; OnPropertyChanged(SelectedIndexPropertyName); } }
        }

        #endregion

        #region Events

        /// <summary>
        /// 搜索完成事件
        /// </summary>
        public event EventHandler SearchCompleted;

        /// <summary>
        /// 激发搜索完成事件
        /// </summary>
        private void OnSearchCompleted()
        {
            if (SearchCompleted != null)
            {
                SearchCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 搜索开始事件
        /// </summary>
        public event EventHandler SearchStarted;

        /// <summary>
        /// 激发搜索开始事件
        /// </summary>
        private void OnSearchStarted()
        {
            if (SearchStarted != null)
            {
                SearchStarted(this, EventArgs.Empty);
            }
        }

        #endregion
        #region IsDuringNavigateToGameDetail


        public const string IsDuringNavigateToGameDetailPropertyName = "IsDuringNavigateToGameDetail";

        private bool _isDuringNavigateToGameDetail = false;


        #endregion

        #region NavigateToGameDetailCommand

        private DelegateCommand<GameItem> _navigateToGameDetailCommand = null;

        #endregion
        #region IsDuringNavigateToGameDetail

        public bool IsDuringNavigateToGameDetail
        {
            get { return _isDuringNavigateToGameDetail; }
        }
        #endregion

        #region NavigateToGameDetailCommand

        public ICommand NavigateToGameDetailCommand
        {
          get
          {
            if (_navigateToGameDetailCommand == null)
            {
              _navigateToGameDetailCommand = new DelegateCommand<GameItem>(NavigateToGameDetail, CanNavigateToGameDetail);
            }
            return _navigateToGameDetailCommand;
          }
        }

        private void NavigateToGameDetail(GameItem e)
        {
            try
            {
              SetIsDuringNavigateToGameDetail(true);
              // The search UI is closed even when the navigation below is then skipped.
              if (_closeInteraction != null)
              {
                _closeInteraction();
              }
              // If the dashboard already shows a game with the same ID, navigation is skipped. The
              // finally block still re-enables the command.
              if (NavigationService.CurrentPagePath.PageName == "Games_GameDashboard")
              {
                Game game = NavigationService.CurrentPageEntry.Parameters["Game"] as Game;
                if (game != null && game.ID == (e.Source as Game).ID)
                {
                  return;
                }
              }

              NavigationParameters parameters = new NavigationParameters();
              // Passed under the same "Game" key that the check above reads back from the current
              // dashboard.
              parameters.Add("Game", e.Source);

              NavigationService.Navigate("Games", "Games_MyGames", "Games_GameDashboard", parameters);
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

        private bool CanNavigateToGameDetail(GameItem e)
        {
            return !_isDuringNavigateToGameDetail;
        }

        private void SetIsDuringNavigateToGameDetail(bool isDuring)
        {
            _isDuringNavigateToGameDetail = isDuring;
            RaiseNavigateToGameDetailCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToGameDetailPropertyName);
        }

        private void RaiseNavigateToGameDetailCanExecuteChanged()
        {
            if (_navigateToGameDetailCommand != null)
            {
                _navigateToGameDetailCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Stops any running search before emptying Items. SelectedIndex is left unchanged, which
        /// ExecuteCurrentSelection tolerates through its bounds check.
        /// </summary>
        public void Clear()
        {
            if (_isSearching)
                Stop();

            _items.Clear();
        }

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

        [SuppressMessage("Microsoft.Correctness", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needs to catch all kinds of exceptions.")]
        public void Search(string key)
        {
            // Both the key and the names are lowercased with the invariant culture, which makes
            // the match case-insensitive. A null key becomes empty, and Contains matches that for
            // every non-null name.
            key = (key ?? string.Empty).ToLowerInvariant();
            // Each call records its own code so the checks below can tell whether this call is
            // still the latest one.
            long code = _searchCode = DateTime.Now.Ticks;



            try
            {
                // SearchStarted fires only on the change from idle to searching, not for each new
                // key while a search is marked running.
                if (!_isSearching)
                {
                    _isSearching = true;
                    this.OnSearchStarted();
                }

                this._items.Clear();
                int tmpCount = 0;
                // Deferred query whose where clause counts matches in tmpCount. Once four have
                // matched it rejects the rest, so Items gets at most the first four matches in
                // GetGames order. The counting happens only while the foreach below enumerates the
                // query.
                var source = from p in _gamesService.GetGames()
                             where tmpCount == 4 ? false : ((p.Name != null && p.Name.ToLowerInvariant().Contains(key)) ||
                                                           (p.NickName != null && p.NickName.ToLowerInvariant().Contains(key))) ? ++tmpCount != 0 : false
                             select p;

                // Skips filling Items if Stop or a newer search has replaced the code.
                if (_searchCode == code)
                {
                    foreach (var i in source)
                    {
                        var item = new GameItem(i);
                        this._items.Add(item);
                    }
                }


            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Only the latest live search clears the flag and raises SearchCompleted; a
                // stopped search stays silent.
                if (_searchCode == code)
                {
                    _isSearching = false;
                    OnSearchCompleted();
                }
            }
        }

        public void Stop()
        {
            _searchCode = 0;
            _isSearching = false;
        }

        #endregion

        #region navigation

        public void SelectNext()
        {
            if (_items.Count == 0)
                return;

            // Stops at the last item; from -1 the first step selects index 0.
            if (_selectedIndex < _items.Count - 1)
            {
                SelectedIndex++;
            }
        }

        public void SelectPrevious()
        {
            if (_items.Count == 0)
                return;

            // Stops at index 0 and does nothing when nothing is selected.
            if (_selectedIndex > 0)
            {
                SelectedIndex--;
            }
        }

        public void SelectLast()
        {
            if (_items.Count == 0)
                return;

            this.SelectedIndex = this._items.Count - 1;
        }

        public void ClearSelection()
        {
            if (_selectedIndex != -1)
            {
                SelectedIndex = -1;
            }
        }

        public void ExecuteCurrentSelection()
        {
            // The bounds check also covers an index left stale after Items was cleared.
            if (_selectedIndex >= 0 && _selectedIndex < _items.Count)
            {
                GameItem item = _items[_selectedIndex];

                // Calls the handler directly, without consulting CanNavigateToGameDetail.
                NavigateToGameDetail(item);
            }
        }
        #endregion
    }
}
