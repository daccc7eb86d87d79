// Stand-in for the game-manager client interface (Ixtelin.GameManagerClientLib, not shipped):
// the members the games service calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameManagerClientLib
{
    public interface IGameManagerClient
    {
        event EventHandler<GameSignatureEventArgs> GameFoundEvent;
        event EventHandler GameManagerServiceStartedEvent;
        event EventHandler<GameManagerServiceStatusEventArgs> GameManagerServiceStatusPollingEvent;
        event EventHandler GameManagerServiceStoppedEvent;
        event EventHandler<ScannedGameSignatureListEventArgs> GameScanFinishedEventEx;
        event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStartedEvent;
        event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStoppedEvent;
        event EventHandler<GameSignatureListEventArgs> LocalGameListXmlUpdatedEvent;
        event EventHandler<GameSignaturesWithUserIdEventArgs> UserGameListXmlUpdatedEvent;
        event EventHandler<GameSignatureUpdatedEventArgs> UserGameSignatureUpdatedEvent;
        event EventHandler<GameSignatureUpdatedEventArgs> LocalGameSignatureUpdatedEvent;
        event EventHandler<GameInfoDownloadStatusNotificationEventArgs> NotifyExtendedGameInfoDownloadStatusEvent;
        event EventHandler<GameSignatureEventArgs> GameStartedEvent;
        event EventHandler<GameSignatureEventArgs> GameStoppedEvent;

        void ConfigureUniqueUserId(AppName appName, string userId);
        GameScannerErrorCode StartScan();
        GameScannerErrorCode LaunchGame(Guid entryGuid);
        List<GameSignature> GetLocalGameList();
        List<GameSignature> GetUserGameList();
        GameScannerErrorCode AddGameToUserGameList(GameSignature gameSignature);
        GameScannerErrorCode AddSteamUrlToUserGameList(string steamUrlPath);
        GameScannerErrorCode RemoveGameInUserGameList(GameSignature gameSignature);
        GameSettings GetGameSettings(GameInfo gameInfo);
        GameScannerErrorCode SetUserLaunchParameters(GameInfo gameInfo, string launchParameters);
        GameScannerErrorCode SetAlias(GameInfo gameInfo, string alias);
        GameScannerErrorCode SetWorkingDirectory(GameInfo gameInfo, string workingDirectory);
        GameScannerErrorCode SetHiddenState(GameInfo gameInfo, bool isHidden);
        GameScannerErrorCode SetFavoriteState(GameInfo gameInfo, bool isFavorite);
        GameScannerErrorCode SetOverlayState(GameInfo gameInfo, bool isOn);
        GameScannerErrorCode SetGameColor(GameInfo gameInfo, string color);
        string GetGameColor(GameInfo gameInfo);
        string GetDefaultColorFromGameSignature(GameSignature gameSignature);
        string GetDefaultColorFromExe(string exePath);
        string GetDefaultColorFromSteamUrl(string urlPath);
        string GetDefaultColorFromImage(string imagePath);
        Task<ExtendedGameInfo> DownloadExtendedGameInfoAsync(string entryGuid);
    }

    public class GameManagerClientFactory
    {
        public IGameManagerClient CreateGameManagerClient(AppName appName, string userId, bool startService)
        {
            var client = new GameManagerClient();
            client.ConfigureUniqueUserId(appName, userId);
            return client;
        }
    }
}
