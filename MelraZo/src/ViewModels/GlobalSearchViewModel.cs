/*
 * Drives the search-as-you-type popup: text typed into Key is debounced and sent, trimmed, to
 * every search card from GlobalSearchService. Cards are created on the first non-blank search and
 * released when the key turns blank. Each card's start and completion events toggle its host's
 * visibility and refresh IsSearching and IsResultNotFound. SelectNext, SelectPrevious and
 * ExecuteCurrentSelection move one keyboard selection across all cards as if their results formed
 * a single list. The Search, Clear and NavigateToDetail commands each raise a busy flag that
 * disables the command while it runs, and they log exceptions instead of rethrowing them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Logging;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GlobalSearchViewModel : BindableBase
    {
        #region Fields
        private Int64 _searchCode;
        /// <summary>
        /// Debounces typing. The Key setter starts it only when both the old and the new key are
        /// non-blank, and each tick stops it, so it fires at most once per pause.
        /// </summary>
        private DispatcherTimer _searchDelayTimer;
        #endregion

        #region Constructor
        public GlobalSearchViewModel()
        {
            _searchDelayTimer = new DispatcherTimer();
            _searchDelayTimer.Tick += _searchDelayTimer_Tick;
            // 500 ms after the last qualifying edit, the tick runs SearchInner with whatever Key
            // holds at that moment.
            _searchDelayTimer.Interval = TimeSpan.FromMilliseconds(500);
        }
        #endregion
        #region Properties
        public const string KeyPropertyName = "Key";
        private string _key;
        public string Key
        {
            get { return _key; }
            set
            {
                if (_key == value)
                {
                    return;
                }
                var oldKey = _key;
                _key = value;
                OnPropertyChanged(KeyPropertyName);

                // Only a change in the trimmed text triggers a search, so going from "abc" to "abc
                // " notifies the binding but searches nothing. A real change stops any pending
                // timer first. Going from blank to text or from text to blank searches at once: ""
                // to "a" opens results immediately and "a" to "" closes them. "ab" to "abc"
                // restarts the 500 ms delay instead, so typing "abcd" quickly yields one search,
                // for the last text.
                if ((_key ?? string.Empty).Trim() != (oldKey ?? string.Empty).Trim())
                {
                    if (_searchDelayTimer.IsEnabled)
                    {
                        _searchDelayTimer.Stop();
                    }
                    if (string.IsNullOrWhiteSpace(oldKey) || string.IsNullOrWhiteSpace(_key))
                    {
                        SearchInner(_key);
                    }
                    else
                    {
                        _searchDelayTimer.Start();
                    }
                }
            }
        }

        public const string IsResultOpenPropertyName = "IsResultOpen";
        private bool _isResultOpen;
        public bool IsResultOpen
        {
            get { return _isResultOpen; }
            set
            {
                if (_isResultOpen != value)
                {
                    _isResultOpen = value;
                    OnPropertyChanged(IsResultOpenPropertyName);
                }
            }
        }

        public const string CardsPropertyName = "Cards";

        private ObservableCollection<ISearchCardHost> _cards = new ObservableCollection<ISearchCardHost>();
        public ObservableCollection<ISearchCardHost> Cards
        {
            get { return _cards; }
        }

        public const string IsSearchingPropertyName = "IsSearching";
        public bool IsSearching
        {
            get
            {
                // With no cards nothing is searching; otherwise this is true while any non-null
                // card is searching.
                if (_cards.Count == 0)
                {
                    return false;
                }
                foreach (var cardHost in _cards)
                {
                    var cardHostModule = cardHost.SearchCard;
                    if (cardHostModule != null && cardHostModule.IsSearching)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public const string IsResultNotFoundPropertyName = "IsResultNotFound";
        public bool IsResultNotFound
        {
            get
            {
                // No cards means no search has run yet, so "not found" stays false. Otherwise it
                // is true only when no card is still searching and none has results; cards whose
                // SearchCard is null are ignored.
                if (_cards.Count == 0)
                {
                    return false;
                }
                foreach (var cardHost in _cards)
                {
                    var cardHostModule = cardHost.SearchCard;
                    if (cardHostModule != null)
                    {
                        if (cardHostModule.IsSearching || cardHostModule.ResultCount > 0)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public const string SelectedIndexPropertyName = "SelectedIndex";
        public int SelectedIndex
        {
            get
            {
                // Flattens the selection into one index over all results by adding the results of
                // the cards before the first selected card to that card's own index. For card A
                // with 3 results and no selection and card B with 2 results and index 1 selected,
                // this returns 3 + 1 = 4. It returns -1 when no card has a selection.
                var count = 0;
                foreach (var cardHost in _cards)
                {
                    var card = cardHost.SearchCard;
                    if (card != null)
                    {
                        if (card.SelectedIndex >= 0)
                        {
                            return card.SelectedIndex + count;
                        }
                        else
                        {
                            count += card.ResultCount;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Handed to each card as CloseInteraction only when the cards are created, so a value set
        /// later reaches only cards created after it.
        /// </summary>
        private Action _closeSearchAction;
        public Action CloseSearchAction
        {
            get { return _closeSearchAction; }
            set { _closeSearchAction = value; }
        }
        #endregion

        #region Commands

        public const string IsDuringSearchPropertyName = "IsDuringSearch";
        private bool _isDuringSearch;
        public bool IsDuringSearch
        {
            get { return _isDuringSearch; }
        }

        private DelegateCommand _searchCommand;
        public ICommand SearchCommand
        {
            get
            {
                if (_searchCommand == null)
                {
                    _searchCommand = new DelegateCommand(Search, CanSearch);
                }
                return _searchCommand;
            }
        }

        private void Search()
        {
            try
            {
                // Setting the flag first disables the command through CanSearch until the finally
                // block clears it, even when the key is empty or SearchInner throws.
                SetIsDuringSearch(true);
                // Only null or empty stops here; a whitespace key reaches SearchInner, which
                // releases the cards and closes the popup.
                if (string.IsNullOrEmpty(_key))
                {
                    return;
                }
                SearchInner(_key);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so a failing command does not propagate to the
                // view.
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringSearch(false);
            }
        }

        private bool CanSearch()
        {
            return !_isDuringSearch;
        }

        /// <summary>
        /// Raising CanExecuteChanged lets bound controls query CanSearch again straight away.
        /// </summary>
        private void SetIsDuringSearch(bool isDuring)
        {
            _isDuringSearch = isDuring;
            RaiseSearchCanExecuteChanged();
            OnPropertyChanged(IsDuringSearchPropertyName);
        }

        private void RaiseSearchCanExecuteChanged()
        {
            if (_searchCommand != null)
            {
                _searchCommand.RaiseCanExecuteChanged();
            }
        }


        public const string IsDuringClearPropertyName = "IsDuringClear";
        private bool _isDuringClear;
        public bool IsDuringClear
        {
            get { return _isDuringClear; }
        }

        private DelegateCommand _clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (_clearCommand == null)
                {
                    _clearCommand = new DelegateCommand(Clear, CanClear);
                }
                return _clearCommand;
            }
        }

        private void Clear()
        {
            try
            {
                SetIsDuringClear(true);
                // Going through the Key setter rather than the field makes the blank key take
                // effect at once: if the old key had text, SearchInner releases all cards and
                // closes the popup without waiting for the timer.
                Key = string.Empty;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringClear(false);
            }
        }

        private bool CanClear()
        {
            return !_isDuringClear; 
        }

        private void SetIsDuringClear(bool isDuring)
        {
            _isDuringClear = isDuring;
            RaiseClearCanExecuteChanged();
            OnPropertyChanged(IsDuringClearPropertyName);
        }

        private void RaiseClearCanExecuteChanged()
        {
            if (_clearCommand != null)
            {
                _clearCommand.RaiseCanExecuteChanged();
            }
        }


        public const string IsDuringNavigateToDetailPropertyName = "IsDuringNavigateToDetail";
        private bool _isDuringNavigateToDetail;
        public bool IsDuringNavigateToDetail
        {
            get { return _isDuringNavigateToDetail; }
        }

        private DelegateCommand _navigateToDetailCommand;
        public ICommand NavigateToDetailCommand
        {
            get
            {
                if (_navigateToDetailCommand == null)
                {
                    _navigateToDetailCommand = new DelegateCommand(NavigateToDetail, CanNavigateToDetail);
                }
                return _navigateToDetailCommand;
            }
        }

        private void NavigateToDetail()
        {
            try
            {
                SetIsDuringNavigateToDetail(true);
                // A blank key does nothing. Otherwise the key goes trimmed, as the popup searched
                // it, and Clear runs after navigating, so the popup closes and its cards are
                // released.
                if (!string.IsNullOrWhiteSpace(_key))
                {
                    var parameters = new NavigationParameters();
                    // The parameter name is "Key", the same name GlobalSearchDetailViewModel reads
                    // in OnNavigatedTo.
                    parameters.Add(KeyPropertyName, _key.Trim());
                    Common.Navigation.NavigationService.Navigate("GlobalSearch_Detail", parameters);
                    Clear();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringNavigateToDetail(false);
            }
        }

        private bool CanNavigateToDetail()
        {
            return !_isDuringNavigateToDetail;
        }

        private void SetIsDuringNavigateToDetail(bool isDuring)
        {
            _isDuringNavigateToDetail = isDuring;
            RaiseNavigateToDetailCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToDetailPropertyName);
        }

        private void RaiseNavigateToDetailCanExecuteChanged()
        {
            if (_navigateToDetailCommand != null)
            {
                _navigateToDetailCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Methods
        public void SelectNext()
        {
            ISearchCard cardToClearSelection = null;
            // Forward movement starts at the first card holding a selection, or at the first card
            // when none does.
            var index = 0;
            for (int i = 0; i < _cards.Count; i++)
            {
                var card = _cards[i].SearchCard;
                if (card != null && card.SelectedIndex >= 0)
                {
                    index = i;
                    break;
                }
            }
            for (int i = index; i < _cards.Count; i++)
            {
                var card = _cards[i].SearchCard;
                // Cards with no results are skipped. A card below its last result, including an
                // unselected one at -1, advances through SelectNext. A card at its last result is
                // remembered, and its selection is cleared only once a later card with results
                // takes over. For example, with A at index 1 of 2 results and B holding 3 results,
                // A is remembered; at B the loop clears A's selection and calls B.SelectNext. If
                // no later card has results, the selection stays on the last item.
                if (card != null && card.ResultCount > 0)
                {
                    if (cardToClearSelection != null)
                    {
                        cardToClearSelection.ClearSelection(); //We have to do this because we might have selections set in multiple cards - that would lead to trouble with keyboard up/down
                    }
                    if (card.SelectedIndex < (card.ResultCount - 1))
                    {
                        card.SelectNext();
                        break;
                    }
                    else
                    {
                        cardToClearSelection = card;
                    }
                }
            }
        }

        public void SelectPrevious()
        {
            ISearchCard cardToClearSelection = null;
            // Mirrors SelectNext backwards, starting at the last card holding a selection, or at
            // the last card when none does.
            var index = _cards.Count - 1;
            for (int i = _cards.Count - 1; i >= 0; i--)
            {
                var card = _cards[i].SearchCard;
                if (card != null && card.SelectedIndex >= 0)
                {
                    index = i;
                    break;
                }
            }
            for (int i = index; i >= 0; i--)
            {
                var card = _cards[i].SearchCard;
                if (card != null && card.ResultCount > 0)
                {
                    if (cardToClearSelection != null)
                    {
                        cardToClearSelection.ClearSelection(); //We have to do this because we might have selections set in multiple cards - that would lead to trouble with keyboard up/down
                    }
                    // A card without a selection is entered at its last result, and a card past
                    // its first result steps back. A card at index 0 is remembered and cleared
                    // once an earlier card with results takes over. At the first result of the
                    // first card with results, nothing moves.
                    if (card.SelectedIndex < 0)
                    {
                        card.SelectLast();
                        break;
                    }
                    if (card.SelectedIndex > 0)
                    {
                        card.SelectPrevious();
                        break;
                    }
                    else
                    {
                        cardToClearSelection = card;
                    }
                }
            }
        }

        public void ExecuteCurrentSelection()
        {
            // Runs the selection of the first card, in list order, whose SelectedIndex is
            // non-negative; with no selection nothing runs.
            foreach (var cardHost in _cards)
            {
                var card = cardHost.SearchCard;
                if (card != null && card.SelectedIndex >= 0)
                {
                    card.ExecuteCurrentSelection();
                    break; //We don't need to iterate further - only one card can hold selections at a time
                }
            }
        }
        #endregion

        #region Event Handlers
        private void _searchDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot, and the key is read now rather than when
            // the timer started, so only the latest text is searched.
            _searchDelayTimer.Stop();
            SearchInner(_key);
        }

        private void SearchInner(string key)
        {
            _searchCode = DateTime.Now.Ticks;
            // A blank key releases every card and closes the popup, so the next non-blank key
            // builds a fresh set of cards.
            if (string.IsNullOrWhiteSpace(key))
            {
                ClearCards();
                IsResultOpen = false;
            }
            else
            {
                key = key.Trim();
                // Cards persist between non-blank searches and are reused, each receiving the
                // trimmed key. The popup opens only if GlobalSearchService produced at least one
                // card.
                CreateCardsIfEmpty();
                foreach (var cardHost in _cards)
                {
                    if (cardHost.SearchCard != null)
                    {
                        cardHost.SearchCard.Search(key);
                    }
                }
                if (_cards.Count > 0)
                {
                    IsResultOpen = true;
                }
            }
        }

        private void CreateCardsIfEmpty()
        {
            if (_cards.Count != 0)
            {
                return;
            }
            foreach (var cardHost in GlobalSearchService.CreateSearchCards())
            {
                var card = cardHost.SearchCard;
                if (card != null)
                {
                    // Each card is wired before its host is added. Hosts start collapsed and are
                    // shown by InnerCard_SearchCompleted only when their card finds results.
                    card.CloseInteraction = _closeSearchAction;
                    card.SearchStarted += InnerCard_SearchStarted;
                    card.SearchCompleted += InnerCard_SearchCompleted;
                }
                if (cardHost is System.Windows.FrameworkElement)
                {
                    (cardHost as System.Windows.FrameworkElement).Visibility = System.Windows.Visibility.Collapsed;
                }
                _cards.Add(cardHost);
            }
        }

        private void ClearCards()
        {
            if (_cards.Count == 0)
            {
                return;
            }
            foreach (var cardHost in _cards)
            {
                var card = cardHost.SearchCard;
                if (card != null)
                {
                    // Detaching the close action and both handlers before Release means released
                    // cards can no longer close the popup or update this view model.
                    card.CloseInteraction = null;
                    card.SearchStarted -= InnerCard_SearchStarted;
                    card.SearchCompleted -= InnerCard_SearchCompleted;
                    card.Release();
                }
            }
            _cards.Clear();
        }

        private void InnerCard_SearchCompleted(object sender, EventArgs e)
        {
            var card = sender as ISearchCard;
            var cardHost = GetHostFromSearchCard(card) as System.Windows.FrameworkElement;
            // A card with no results stays collapsed because SearchStarted collapsed it. Both
            // notifications are raised regardless, since IsSearching and IsResultNotFound are
            // computed from all cards and have no backing fields.
            if (card.ResultCount > 0 && cardHost != null)
            {
                cardHost.Visibility = System.Windows.Visibility.Visible;
            }
            OnPropertyChanged(IsSearchingPropertyName);
            OnPropertyChanged(IsResultNotFoundPropertyName);
        }

        private void InnerCard_SearchStarted(object sender, EventArgs e)
        {
            var card = sender as ISearchCard;
            var cardHost = GetHostFromSearchCard(card) as System.Windows.FrameworkElement;
            if (cardHost != null)
            {
                // Collapsing on each new search hides the previous key's results until this card
                // completes.
                cardHost.Visibility = System.Windows.Visibility.Collapsed;
            }
            OnPropertyChanged(IsSearchingPropertyName);
            OnPropertyChanged(IsResultNotFoundPropertyName);
        }

        private ISearchCardHost GetHostFromSearchCard(ISearchCard innerCard)
        {
            foreach (var cardHost in _cards)
            {
                // Matches by reference and returns null for a card not in _cards, in which case
                // the handlers leave visibility alone.
                if (cardHost.SearchCard == innerCard)
                {
                    return cardHost;
                }
            }
            return null;
        }
        #endregion
    }
}
