using MelraZo.Interfaces.Games.Models;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Games.Interfaces
{
    /// <summary>
    /// Provides access to interact with games.
    /// </summary>
    public interface IGamesService
    {
        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
        /// </value>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets the default background color.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <returns>Average color of image.</returns>
        Task<SolidColorBrush> GetDefaultBackground(Game game);

        /// <summary>
        /// Gets the default background color.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Average color of image.</returns>
        Task<SolidColorBrush> GetDefaultBackground(string path);

        /// <summary>
        /// Changes the game's custom cover.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="cover">The cover.</param>
        Task ModifyGameCustomCover(Game game, BitmapSource cover);

        /// <summary>
        /// Changes the game's icon's background.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="background">The background.</param>
        Task ModifyGameIconBackground(Game game, Brush background);

        /// <summary>
        /// Launches the game.
        /// </summary>
        /// <param name="game">The game.</param>
        Task LaunchGame(Game game);

        /// <summary>
        /// Launches the game use game's GUID.
        /// </summary>
        /// <param name="guid">The Game Guid.</param>
        Task LaunchGame(Guid guid);

        /// <summary>
        /// Launches the game use game's name.
        /// </summary>
        /// <param name="gameName">Game's name.</param>
        Task LaunchGame(string gameName);

        /// <summary>
        /// Gets the current running game's name.
        /// </summary>
        /// <param name="pid">The pid.</param>
        /// <returns>Game's name if the pid wes one of target process, null if false.</returns>
        string GetCurrentRunningGameName(string pid);

        /// <summary>
        /// Gets the current running games.
        /// </summary>
        /// <returns></returns>
        List<Game> GetCurrentRunningGames();

        /// <summary>
        /// Gets the max FPS of game.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <returns>max fps of game if valid, -1 if failed.</returns>
        int GetMaxFps(Game game);

        /// <summary>
        /// Gets the last played time of game's FPS.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <returns>Last played time.</returns>
        DateTime GetFpsLastplayedTime(Game game);

        /// <summary>
        /// Scans for games asynchronously.
        /// </summary>
		/// <param name="forceToRescan">Do GMS rescan after engine's scaning. Otherwise, GMS's data remain unchanged. Though you can still find new games in Cortex, unless you restart Cortex. (maybe you expect that, just as old Client did.)</param>
        Task StartScanGamesAsync(bool forceToRescan);

        /// <summary>
        /// Gets the games.
        /// </summary>
        /// <returns></returns>
        IEnumerable<Game> GetGames();

        /// <summary>
        /// Gets the FPS records.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <returns>Fps records of the last run, sorted by played time, oldest first.</returns>
        Task<List<FPSRecord>> GetFpsRecords(Game game);

        /// <summary>
        /// Removes the game possessing specific ID and game's name.
        /// </summary>
        /// <param name="game">The game.</param>
        Task RemoveGameAsync(Game game);

        /// <summary>
        /// Adds game to GMS.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="customCover">The custom image.</param>
        Task AddGameAsync(Game game, BitmapSource customCover);

        /// <summary>
        /// Gets the information of FPS background.
        /// </summary>
        /// <param name="guid">Game's guid.</param>
        /// <returns>FPSBackground object.</returns>
        FPSBackground GetFPSBackground(string guid);

        
        /// <summary>
        /// Modifies the game's nick name.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="newNickName">New nick name.</param>
        Task ModifyGameNickName(Game game, string newNickName);

        /// <summary>
        /// Modifies the game's work directory.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="newWorkDirectory">New work directory.</param>
        Task ModifyGameWorkDirectory(Game game, string newWorkDirectory);

        /// <summary>
        /// Modifies the game's launch params.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="newParams">New params.</param>
        Task ModifyGameLaunchParams(Game game, string newParams);

        /// <summary>
        /// Modifies the game's total played time.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="totalPlayedTime">Played time.</param>
        Task ModifyGameTotalPlayedTime(Game game, TimeSpan totalPlayedTime);

        /// <summary>
        /// Modifies the game's hidden state.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="isHidden">if set to <c>true</c> [is hidden].</param>
        Task ModifyGameHiddenState(Game game, bool isHidden);

        /// <summary>
        /// Modifies the game's favorite state.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="isFavorite">if set to <c>true</c> [is favorite].</param>
        Task ModifyGameFavoriteState(Game game, bool isFavorite);

        /// <summary>
        /// Modifies the game's overlay on state.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="isOn">if set to <c>true</c> [is on].</param>
        Task ModifyGameOverlayOnState(Game game, bool isOn);

        /// <summary>
        /// Modifies the game's running state.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="isRunning">if set to <c>true</c> [is running].</param>
        Task ModifyGameIsRunningState(Game game, bool isRunning);

        /// <summary>
        /// Stores the frame-rate background settings given; they are read back by guid through
        /// GetFPSBackground.
        /// </summary>
        void SetFPSBackground(FPSBackground fpsBackground);

        /// <summary>
        /// Called when current user logged out.
        /// </summary>
        void OnUserLoggedOut();

        /// <summary>
        /// Declared here so callers holding only the interface can release the service.
        /// </summary>
        void Dispose();
    }
}
