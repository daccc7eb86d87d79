/*
 * Fills a game-info widget with a game's DLCs and up to a computed number of similar games, using
 * an editor-picks category when no similar games come back. OnNavigatedTo reads the navigation
 * parameters into fields, marks them as read and calls Initialize. Initialize runs only once
 * Status is Preparing and parameters are present, and it ends with Status set to Initialized or
 * InitializeFailed. The game ID and category ID that Initialize stores are then read by the
 * navigation commands. Each command holds an IsDuring flag that disables it while it runs, and a
 * finally block clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;

namespace MelraZo.Modules.Deals.ViewModels
{
	/// <summary>
	/// MEF creates a new instance for every import, so the flags, IDs and collections below belong
	/// to a single widget.
	/// </summary>
	[Export(typeof(GameInfoWidgetViewModel)), PartCreationPolicy(CreationPolicy.NonShared)]
	public class GameInfoWidgetViewModel : PageBase
	{
		/// <summary>
		/// Makes Release forward to base.Release at most once per instance.
		/// </summary>
		private bool _isDisposed;

		private string _gameName;

		/// <summary>
		/// This comes from the DealsGameID parameter or, for installed games, from the name lookup
		/// in Initialize. A value of 0 means unknown, and the commands that navigate by game ID
		/// then do nothing.
		/// </summary>
		private long _dealsGameID;

		/// <summary>
		/// Only the editor-picks fallback in Initialize sets this. Once it is nonzero,
		/// NavigateToDetail opens that category instead of the game.
		/// </summary>
		private int _editorPicksCategoryID;

		private IDealsService _dealsService;

		/// <summary>
		/// OnNavigatedTo sets this; until then, Initialize returns without doing anything.
		/// </summary>
		private bool _isParameterInitialized;

		public const string StatusPropertyName = "Status";

		private GameInfoWidgetStatuses _status;

		public const string DLCsPropertyName = "DLCs";

		/// <summary>
		/// Initialize adds items to this instance in place, so views bound to DLCs see each
		/// addition through the collection's own change events.
		/// </summary>
		private ObservableCollection<GameViewModel> _dlcs = new ObservableCollection<GameViewModel>();

		public const string SimilarGamesPropertyName = "SimilarGames";

		private ObservableCollection<GameViewModel> _similarGames = new ObservableCollection<GameViewModel>();

		public const string IsUninstalledGamePropertyName = "IsUninstalledGame";

		private bool _isUninstalledGame;

		public const string IsEditorPicksPropertyName = "IsEditorPicks";

		private bool _isEditorPicks;

		public const string IsDuringNavigateToDLCsPropertyName = "IsDuringNavigateToDLCs";

		private bool _isDuringNavigateToDLCs;

		private DelegateCommand _navigateToDLCsCommand;

		public const string IsDuringNavigateToDetailPropertyName = "IsDuringNavigateToDetail";

		private bool _isDuringNavigateToDetail;

		private DelegateCommand _navigateToDetailCommand;

		public const string IsDuringNavigateToDLCDetailPropertyName = "IsDuringNavigateToDLCDetail";

		private bool _isDuringNavigateToDLCDetail;

		private DelegateCommand<GameViewModel> _navigateToDLCDetailCommand;

		public const string IsDuringNavigateToSimilarGameDetailPropertyName = "IsDuringNavigateToSimilarGameDetail";

		private bool _isDuringNavigateToSimilarGameDetail;

		private DelegateCommand<GameViewModel> _navigateToSimilarGameDetailCommand;

		[ImportingConstructor]
		public GameInfoWidgetViewModel(IDealsService dealsService)
		{
			this._dealsService = dealsService;
		}

		public GameInfoWidgetStatuses Status
		{
			get
			{
				return this._status;
			}
			private set
			{
				// Skipping equal values avoids raising a PropertyChanged event when nothing has
				// changed.
				if (this._status == value)
				{
					return;
				}
				this._status = value;
				base.OnPropertyChanged("Status");
			}
		}

		public ObservableCollection<GameViewModel> DLCs
		{
			get
			{
				return this._dlcs;
			}
			private set
			{
				if (this._dlcs == value)
				{
					return;
				}
				this._dlcs = value;
				base.OnPropertyChanged("DLCs");
			}
		}

		public ObservableCollection<GameViewModel> SimilarGames
		{
			get
			{
				return this._similarGames;
			}
			private set
			{
				if (this._similarGames == value)
				{
					return;
				}
				this._similarGames = value;
				base.OnPropertyChanged("SimilarGames");
			}
		}

		public bool IsUninstalledGame
		{
			get
			{
				return this._isUninstalledGame;
			}
			private set
			{
				if (this._isUninstalledGame == value)
				{
					return;
				}
				this._isUninstalledGame = value;
				base.OnPropertyChanged("IsUninstalledGame");
			}
		}

		public bool IsEditorPicks
		{
			get
			{
				return this._isEditorPicks;
			}
			set
			{
				if (this._isEditorPicks == value)
				{
					return;
				}
				this._isEditorPicks = value;
				base.OnPropertyChanged("IsEditorPicks");
			}
		}

		public bool IsDuringNavigateToDLCs
		{
			get
			{
				return this._isDuringNavigateToDLCs;
			}
		}

		public ICommand NavigateToDLCsCommand
		{
			get
			{
				var command = this._navigateToDLCsCommand;
				if (command == null)
				{
					return this._navigateToDLCsCommand = new DelegateCommand(new Action(this.NavigateToDLCs), new Func<bool>(this.CanNavigateToDLCs));
				}
				return command;
			}
		}

		private void NavigateToDLCs()
		{
			try
			{
				this.SetIsDuringNavigateToDLCs(true);
				// The navigation needs a known game ID; without one, only a warning is logged.
				if (this._dealsGameID != 0L)
				{
					NavigationParameters p = new NavigationParameters();
					p.Add("GameID", this._dealsGameID);
					// This navigates to the game-detail page with GameID, the same target as the
					// game branch of NavigateToDetail.
					NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GameDetail", p);
				}
				else
				{
					LogService.Warn("Can not navigate to DLCs page: _dealsGameID = 0", "NavigateToDLCs", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 208);
				}
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString(), "NavigateToDLCs", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 214);
			}
			finally
			{
				// Clearing the flag in finally re-enables the command even after an exception has
				// been logged.
				this.SetIsDuringNavigateToDLCs(false);
			}
		}

		private bool CanNavigateToDLCs()
		{
			return !this._isDuringNavigateToDLCs;
		}

		private void SetIsDuringNavigateToDLCs(bool isDuring)
		{
			this._isDuringNavigateToDLCs = isDuring;
			this.RaiseNavigateToDLCsCanExecuteChanged();
			base.OnPropertyChanged("IsDuringNavigateToDLCs");
		}

		private void RaiseNavigateToDLCsCanExecuteChanged()
		{
			if (this._navigateToDLCsCommand != null)
			{
				this._navigateToDLCsCommand.RaiseCanExecuteChanged();
			}
		}

		public bool IsDuringNavigateToDetail
		{
			get
			{
				return this._isDuringNavigateToDetail;
			}
		}

		public ICommand NavigateToDetailCommand
		{
			get
			{
				var command = this._navigateToDetailCommand;
				if (command == null)
				{
					return this._navigateToDetailCommand = new DelegateCommand(new Action(this.NavigateToDetail), new Func<bool>(this.CanNavigateToDetail));
				}
				return command;
			}
		}

		private void NavigateToDetail()
		{
			try
			{
				this.SetIsDuringNavigateToDetail(true);
				// The category takes precedence over the game. For example, with category 12 and
				// game ID 500 both set, this navigates to the all-games list filtered by
				// CategoryID 12.
				if (this._editorPicksCategoryID != 0)
				{
					NavigationParameters p = new NavigationParameters();
					p.Add("CategoryID", this._editorPicksCategoryID);
					NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_AllGames", p);
				}
				else if (this._dealsGameID != 0L)
				{
					NavigationParameters p2 = new NavigationParameters();
					p2.Add("GameID", this._dealsGameID);
					NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GameDetail", p2);
				}
				else
				{
					LogService.Warn("Can not navigate to detail page: _dealsGameID == 0 and _editorPicksCategoryID == 0", "NavigateToDetail", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 302);
				}
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString(), "NavigateToDetail", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 308);
			}
			finally
			{
				this.SetIsDuringNavigateToDetail(false);
			}
		}

		private bool CanNavigateToDetail()
		{
			return !this._isDuringNavigateToDetail;
		}

		private void SetIsDuringNavigateToDetail(bool isDuring)
		{
			this._isDuringNavigateToDetail = isDuring;
			this.RaiseNavigateToDetailCanExecuteChanged();
			base.OnPropertyChanged("IsDuringNavigateToDetail");
		}

		private void RaiseNavigateToDetailCanExecuteChanged()
		{
			if (this._navigateToDetailCommand != null)
			{
				this._navigateToDetailCommand.RaiseCanExecuteChanged();
			}
		}

		public bool IsDuringNavigateToDLCDetail
		{
			get
			{
				return this._isDuringNavigateToDLCDetail;
			}
		}

		public ICommand NavigateToDLCDetailCommand
		{
			get
			{
				var command = this._navigateToDLCDetailCommand;
				if (command == null)
				{
					return this._navigateToDLCDetailCommand = new DelegateCommand<GameViewModel>(new Action<GameViewModel>(this.NavigateToDLCDetail), new Func<GameViewModel, bool>(this.CanNavigateToDLCDetail));
				}
				return command;
			}
		}

		private void NavigateToDLCDetail(GameViewModel p)
		{
			try
			{
				this.SetIsDuringNavigateToDLCDetail(true);
				NavigationParameters p2 = new NavigationParameters();
				// The argument is the command parameter from the view, so a null item or a null
				// Game throws here, and the catch below logs it.
				p2.Add("GameID", p.Game.ID);
				NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GameDetail", p2);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString(), "NavigateToDLCDetail", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 389);
			}
			finally
			{
				this.SetIsDuringNavigateToDLCDetail(false);
			}
		}

		private bool CanNavigateToDLCDetail(GameViewModel p)
		{
			return !this._isDuringNavigateToDLCDetail;
		}

		private void SetIsDuringNavigateToDLCDetail(bool isDuring)
		{
			this._isDuringNavigateToDLCDetail = isDuring;
			this.RaiseNavigateToDLCDetailCanExecuteChanged();
			base.OnPropertyChanged("IsDuringNavigateToDLCDetail");
		}

		private void RaiseNavigateToDLCDetailCanExecuteChanged()
		{
			if (this._navigateToDLCDetailCommand != null)
			{
				this._navigateToDLCDetailCommand.RaiseCanExecuteChanged();
			}
		}

		public bool IsDuringNavigateToSimilarGameDetail
		{
			get
			{
				return this._isDuringNavigateToSimilarGameDetail;
			}
		}

		public ICommand NavigateToSimilarGameDetailCommand
		{
			get
			{
				var command = this._navigateToSimilarGameDetailCommand;
				if (command == null)
				{
					return this._navigateToSimilarGameDetailCommand = new DelegateCommand<GameViewModel>(new Action<GameViewModel>(this.NavigateToSimilarGameDetail), new Func<GameViewModel, bool>(this.CanNavigateToSimilarGameDetail));
				}
				return command;
			}
		}

		private void NavigateToSimilarGameDetail(GameViewModel p)
		{
			try
			{
				this.SetIsDuringNavigateToSimilarGameDetail(true);
				NavigationParameters p2 = new NavigationParameters();
				p2.Add("GameID", p.Game.ID);
				NavigationService.Navigate("Deals", "Deals_AllGames", "Deals_GameDetail", p2);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString(), "NavigateToSimilarGameDetail", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 470);
			}
			finally
			{
				this.SetIsDuringNavigateToSimilarGameDetail(false);
			}
		}

		private bool CanNavigateToSimilarGameDetail(GameViewModel p)
		{
			return !this._isDuringNavigateToSimilarGameDetail;
		}

		private void SetIsDuringNavigateToSimilarGameDetail(bool isDuring)
		{
			this._isDuringNavigateToSimilarGameDetail = isDuring;
			this.RaiseNavigateToSimilarGameDetailCanExecuteChanged();
			base.OnPropertyChanged("IsDuringNavigateToSimilarGameDetail");
		}

		private void RaiseNavigateToSimilarGameDetailCanExecuteChanged()
		{
			if (this._navigateToSimilarGameDetailCommand != null)
			{
				this._navigateToSimilarGameDetailCommand.RaiseCanExecuteChanged();
			}
		}

		public override async void Initialize()
		{
			// Initialize moves Status to Initializing as its first step, so any later call returns
			// here and the loading runs at most once.
			if (this._status != GameInfoWidgetStatuses.Preparing)
			{
				return;
			}
			if (!this._isParameterInitialized)
			{
				return;
			}
			try
			{
				this.Status = GameInfoWidgetStatuses.Initializing;
				base.Initialize();
				long gameID = 0L;
				// There are two sources for the ID: uninstalled games must arrive with
				// DealsGameID, and installed games are looked up by name.
				if (this._isUninstalledGame)
				{
					if (this._dealsGameID == 0L)
					{
						this.Status = GameInfoWidgetStatuses.InitializeFailed;
						LogService.Warn("_dealsGameID is 0.", "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 518);
						return;
					}
					gameID = this._dealsGameID;
				}
				else
				{
					if (string.IsNullOrEmpty(this._gameName))
					{
						this.Status = GameInfoWidgetStatuses.InitializeFailed;
						LogService.Warn("_gameName is empty.", "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 528);
						return;
					}
					try
					{
						Game dealsGame = await this._dealsService.GetGameByNameAsync(this._gameName);
						// The ID is stored so the navigation commands can use it. If the lookup
						// throws, gameID stays 0, and both later fetches return empty lists
						// without calling the service.
						gameID = (this._dealsGameID = dealsGame.ID);
					}
					catch (Exception e)
					{
						LogService.Error(string.Format("GetGameByNameAsync failed.\r\n{0}", e), "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 538);
					}
				}
				List<Game> dlcs;
				try
				{
					// With no ID the service is not called, and an empty list keeps the code below
					// free of null checks.
					if (gameID != 0L)
					{
						dlcs = await this._dealsService.GetDLCsAsync(gameID);
					}
					else
					{
						dlcs = new List<Game>();
					}
				}
				catch (Exception e2)
				{
					LogService.Warn(string.Format("GetDLCsAsync failed.\r\n{0}", e2), "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 557);
					dlcs = new List<Game>();
				}
				foreach (Game dlc in dlcs)
				{
					this._dlcs.Add(new GameViewModel(dlc));
				}
				// The page size depends on the install state and on how many DLCs were found. For
				// example, an uninstalled game with 1 DLC asks for 4 similar games, and an
				// installed game with 3 DLCs asks for 2.
				int maxSimilarGamesCount;
				if (this._isUninstalledGame)
				{
					if (dlcs.Count == 0)
					{
						maxSimilarGamesCount = 8;
					}
					else if (dlcs.Count == 1)
					{
						maxSimilarGamesCount = 4;
					}
					else
					{
						maxSimilarGamesCount = 6;
					}
				}
				else if (dlcs.Count == 0)
				{
					maxSimilarGamesCount = 4;
				}
				else
				{
					maxSimilarGamesCount = 2;
				}
				// This stays null if GetSimilarGamesAsync throws, because the catch below does not
				// assign it; the fallback then treats null the same as an empty list.
				List<Game> similarGames = null;
				try
				{
					if (gameID != 0L)
					{
						similarGames = await this._dealsService.GetSimilarGamesAsync(gameID, 0, maxSimilarGamesCount);
					}
					else
					{
						similarGames = new List<Game>();
					}
				}
				catch (Exception e3)
				{
					LogService.Warn(string.Format("GetSimilarGamesAsync failed.\r\n{0}", e3), "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 595);
				}
				// When the game itself yields no similar games, the widget shows games from an
				// editor-picks category instead, using the same page size.
				if (similarGames == null || similarGames.Count == 0)
				{
					try
					{
						List<GameCategory> categories = await this._dealsService.GetGameCategoriesAsync();
						if (categories.Count == 0)
						{
							// Throwing an exception sends an empty category list to the catch
							// below, which sets similarGames to an empty list.
							throw new Exception("Game category is empty.");
						}
						// A category matches when its name, lowercased, contains both "editor" and
						// "pick"; for example "Editor's Picks" matches. A null name counts as
						// empty, and the first category is used when none matches.
						GameCategory editorPicksCategory = categories.FirstOrDefault((GameCategory p) => (p.Name ?? string.Empty).ToLowerInvariant().Contains("editor") && (p.Name ?? string.Empty).ToLowerInvariant().Contains("pick"));
						if (editorPicksCategory == null)
						{
							editorPicksCategory = categories[0];
						}
						// The ID is stored before the games are fetched, so NavigateToDetail opens
						// this category even if the fetch returns nothing.
						this._editorPicksCategoryID = editorPicksCategory.ID;
						similarGames = await this._dealsService.GetGamesByCategoryAsync(this._editorPicksCategoryID, 0, maxSimilarGamesCount);
						if (similarGames != null && similarGames.Count > 0)
						{
							// IsEditorPicks becomes true only when the fallback actually returned
							// games.
							this.IsEditorPicks = true;
						}
					}
					catch (Exception e4)
					{
						LogService.Warn(string.Format("Get editor picks games failed.\r\n{0}", e4), "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 621);
						similarGames = new List<Game>();
					}
				}
				foreach (Game similarGame in similarGames)
				{
					this._similarGames.Add(new GameViewModel(similarGame));
				}
				// Having either DLCs or similar games is enough; the widget fails only when both
				// lists are empty.
				if (dlcs.Count > 0 || similarGames.Count > 0)
				{
					this.Status = GameInfoWidgetStatuses.Initialized;
				}
				else
				{
					this.Status = GameInfoWidgetStatuses.InitializeFailed;
				}
			}
			catch (Exception e5)
			{
				this.Status = GameInfoWidgetStatuses.InitializeFailed;
				LogService.Error(e5.ToString(), "Initialize", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\GameInfoWidgetViewModel.cs", 643);
			}
		}

		public override void Release()
		{
			// Repeated calls, for example from OnNavigatedFrom, release the base only once.
			if (this._isDisposed)
			{
				return;
			}
			this._isDisposed = true;
			base.Release();
		}

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			NavigationParameters p = navigationContext.Parameters;
			// A missing IsInstalledGame parameter is treated as installed; a present one is
			// inverted into _isUninstalledGame.
			if (p["IsInstalledGame"] != null)
			{
				// The fields are written directly rather than through the properties, so no change
				// notification is raised for these values here.
				this._isUninstalledGame = !(bool)p["IsInstalledGame"];
			}
			else
			{
				this._isUninstalledGame = false;
			}
			if (p["GameName"] != null)
			{
				this._gameName = (p["GameName"] as string);
			}
			else
			{
				this._gameName = null;
			}
			if (p["DealsGameID"] != null)
			{
				// Unboxing requires the parameter to be a boxed long; an int value would throw
				// InvalidCastException.
				this._dealsGameID = (long)p["DealsGameID"];
			}
			else
			{
				this._dealsGameID = 0L;
			}
			// The flag must be set before the call below, or Initialize would return without
			// loading.
			this._isParameterInitialized = true;
			this.Initialize();
		}

		public override void OnNavigatedFrom(NavigationContext navigationContext)
		{
			// Release runs before the base navigation handler.
			this.Release();
			base.OnNavigatedFrom(navigationContext);
		}

		private void OnDealsServiceStatusChanged(DealsServiceStatuses status)
		{
			// Once the service reports Initialized, the handler unsubscribes itself and calls
			// Initialize. Any other status except Initializing marks the widget as failed.
			if (status == DealsServiceStatuses.Initialized)
			{
				EventService.GetEvent<DealsServiceStatusChangedEvent>().Unsubscribe(new Action<DealsServiceStatuses>(this.OnDealsServiceStatusChanged));
				this.Initialize();
			}
			else if (status != DealsServiceStatuses.Initializing)
			{
				this.Status = GameInfoWidgetStatuses.InitializeFailed;
			}
		}
	}
}
