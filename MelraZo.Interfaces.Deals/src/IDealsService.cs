using MelraZo.Interfaces.Deals.Modes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Deals
{
	public enum DealsServiceStatuses
	{
		None,

		Initializing,
		Initialized,
		InitializeFailed, // Related to networking, network is unavalable or server is shutdown.

		Disposing,
		Disposed,
	}
}

namespace MelraZo.Interfaces.Deals.Interfaces
{
	/// <summary>
	/// Callers are expected to read Status before other calls, because most members depend on
	/// InitializeAsync having completed.
	/// </summary>
	public interface IDealsService : IDisposable
	{
		DealsServiceStatuses Status { get; }
		/// <summary>
		/// Feeds GetExchangeRate, so the rates here are only as current as the last load.
		/// </summary>
		List<ExchangeRate> ExchangeRates { get; }
		UserSettings CurrentUserSettings { get; }

		// Delayed initialization in an asynchronous function. Tasks:
		// - Check network status.
		// - Connect to Deals services with login and password fetched from local settings.
		// - Initialize local caches.
		Task InitializeAsync();
		/// <summary>
		/// Used separately from Dispose, so the service can return to an uninitialized state
		/// without being disposed.
		/// </summary>
		void Uninitialize();

		/// <summary>
		/// The synchronous and asynchronous forms return the same server time, and callers choose
		/// by context.
		/// </summary>
		DateTime GetServerTime();
		Task<DateTime> GetServerTimeAsync();

		Task<UserSettings> GetUserSettingsAsync();
		Task SetUserSettingsAsync(UserSettings settings);

		Task SetUserLanguage(string languageTag);

		Task ConnectToPlatformAsync(GamePlatforms platform, string platformUserID);
		Task DisconnectFromPlatformAsync(GamePlatforms platform);
		Task<List<PlatformSyncSettings>> GetPlatformSyncSettingsAsync();

		// Set data synchronization switch for games.
		Task SetPlatformIsSyncGamesAsync(GamePlatforms platform, bool isSyncGames);

		// Set data synchronization switch for Wishlist.
		Task SetPlatformIsSyncWishlistAsync(GamePlatforms platform, bool isSyncWishlist);

		// Call this function right after user connecting a platform
		// or toggling the sync on a connected platform,
		// Because syncing result will be cached, and clear when the platform disconnected or sync off.
		Task<PlatformSyncProgress> GetPlatformSyncWishlistProgressAsync(GamePlatforms platform);
		/// <summary>
		/// Results are cached after a sync, so this returns nothing useful once the platform is
		/// disconnected or sync is turned off.
		/// </summary>
		Task<List<PlatformSyncResult>> GetPlatformSyncWishlistResultsAsync();

		/// <summary>
		/// Looks up a single game by name, and the matching rules are set by the service.
		/// </summary>
		Task<Game> GetGameByNameAsync(string name);
		Task<List<Game>> GetDLCsAsync(long gameID);

		// Returns null if this feature is not supported for current user, turn-to UI to the specific platforms web page.
		Task<List<Game>> GetOwnedGamesAsync(int offset, int count);
		/// <summary>
		/// Both flags take the whole Game rather than an ID, so callers need a loaded game first.
		/// </summary>
		Task SetGameIsUserOwnedAsync(Game game, bool isUserOwned);
		Task SetGameIsUserInterestedAsync(Game game, bool isUserInterested);

		// Maximum count of returned games is 50 due to the total game count is over 13000 if there is not a search key.
		// If results are over than 50(or 100), Deals will recommend itself to user.
		// If there is a search key, this maximum count will be raise to 100.
		Task<List<Game>> GetGamesAsync(string searchKey, int offset, int count);

		Task<List<GameCategory>> GetGameCategoriesAsync();
		/// <summary>
		/// Category IDs come from GetGameCategoriesAsync, and offset and count page the results the
		/// same way as GetGamesAsync.
		/// </summary>
		Task<List<Game>> GetGamesByCategoryAsync(int categoryID, int offset, int count);

		// Parameters negative index and division zero will return all results.
		// Items count >= 6
		Task<List<Game>> GetSimilarGamesAsync(long gameID, int offset, int count);

		void SetCurrentCurrency(string isoCurrencySymbol);
		void SetCurrentRegion(string region);

		/// <summary>
		/// Maps an ISO code to its display symbol, and the parameter holds the ISO code despite its
		/// name.
		/// </summary>
		string GetCurrencySymbol(string iosCurrencySymbol);
		string GetISOCurrencySymbolFromRegion(string region);

		/// <summary>
		/// Fails unless ExchangeRates holds both currencies, so it belongs after initialization.
		/// </summary>
		double GetExchangeRate(string fromISOCurrencySymbol, string toISOCurrencySymbol);

		// ---- Paid to Play Related ------------------------------------------
		Task<PaidToPlayInfo> SendHeartbeatAsync();

		// This function must be called when start/end any streaming service, like NVIDIA GeForce GRID.
		// serviceType: The streaming service type, use NVIDIA GeForce Grid for default.
		// sessionID: While a session is end, use the same sessionID at start.
		Task SendStreamingDataAsync(bool isStart, string serviceType, string sessionID, string gameName, string externalDevice);

		// Return null if current region is not supported.
		Task<List<ZSilverReward>> GetUserZSilverReward();

		/// <summary>
		/// isStart marks launch or end for the same sessionID, so each launch needs a matching end
		/// with the same IDs.
		/// </summary>
		Task SendGameLaunchDataAsync(string gameName, Guid gameEntryID, string platform, Guid sessionID, bool isStart, bool isIdle);

		// Returns null if failed, usually means the corresponding game is not supported, or connectivty problems.
		// When the corresponding game is Deals, this function must be awaited until async.
		// On current session:
		//   If not exceed the maximum count of reward, isAsGameEnd must be false.
		//   If exceed the maximum count of reward, isAsGameEnd can be true.
		// On new session:
		//   Must be false.
		Task<PaidZSilver> ClaimGameLaunchRewardAsync(int rewardID, Guid? currentSessionID, Guid? newSessionID, bool isAsGameEnd);

		// Currently claimed ZSilver.
		// Count must not great than DealsPrivilegesPtPInfo.TotalClaimedCount.
		int TotalClaimedZSilverCountOnToday();

		// Get the ZSilver which just claimed.
		// Returns null if ClaimGameLaunchRewardAsync() was failed or response is failed.
		// Safe for waiting until response is recevied.
		// After cliamed, do not launch game again.
		//   1) Game is stopped.
		//   2) Game is launch again.
		PaidZSilver CurrentClaimedZSilver(Guid entryID);

		// This function wil be called under the following conditions:
		// 1) Game restarted.
		// 2) Game launch and game stop.
		void ClearCurrentClaimedZSilver(Guid entryID);
		/// <summary>
		/// Shares its return type with SendHeartbeatAsync and the two cache getters.
		/// </summary>
		PaidToPlayInfo GetGameLaunchReward();

		// When returns true, avoiding displaying the ZSilver, and avoiding displaying more than one timer.
		// When returns false agian, display ZSilver and timer.
		bool IsGamePreClaimOrDuringClaimOrCliamed(Guid entryID);

		/// <summary>
		/// CanNot covers games without reward support, which differs from Failed after an attempt.
		/// </summary>
		GameClaimStates GetGameClaimState(Guid entryID);

		/// <summary>
		/// Ends the claim tracking for this entry, paired with ClearCurrentClaimedZSilver.
		/// </summary>
		void SendGameEnd(Guid entryID);
		bool IsGameSupportRewardZSilver(Guid entryID);

		/// <summary>
		/// Lists the games flagged PtPGameFlags.Double.
		/// </summary>
		List<PtPGameInfo> GetDoubleLabelGames();

		// Update PtPInfo in memory.
		PaidToPlayInfo GetPtPInfoMemoryCache();

		// Update PtPInfo in local cache.
		PaidToPlayInfo GetPtPInfoLocalCache();
	}
}
