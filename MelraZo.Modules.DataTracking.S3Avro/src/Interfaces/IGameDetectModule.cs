/*
 * Tracking contract for the game library: FPS records, launches with a UTC start and end and a
 * launching mechanism, and library events such as favourites, manual adds, failed adds, edits,
 * deletions and the initial listing. Most library events come in two overloads: one takes the
 * shared Game model, and one takes flat fields using this module's enums. Only the flat Init and
 * Change overloads take a GameGroups value. The favourite, manual-add and delete overloads do not.
 */
using System;

using MelraZo.Modules.DataTracking.S3Avro.Models;
using Game = MelraZo.Interfaces.Games.Models.Game;

namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface  IGameDetectModule : IDetectModule
    {
        void AddFPSRecord(FPSRecord record);
        void LaunchGame(string gameName, string gameEntryID, DateTime startUTCTime, DateTime endUTCTime, GameLaunchingMechanisms launchingMechanism);
        void AddToFavourite(Game game);
        void AddToFavourite(string gameName,
        string gameEntryID, string nickName,
         string lanchExePath, string lanchParameters,
         string workPath, 
         GameDistributionPlatforms distribution,
         GameCoverTypes coverType);

        void RemoveFromFavourite(Game game);
        void RemoveFromFavourite(string gameName,
            string gameEntryID, string nickName,
             string lanchExePath, string lanchParameters,
             string workPath,
             GameDistributionPlatforms distribution,
             GameCoverTypes coverType);

        void Init(Game game);
        void Init(string gameName, string gameEntryID,
            string nickName, 
            string lanchExePath, string lanchParameters,
            string workPath,
            GameGroups group, 
            GameDistributionPlatforms distribution,
            GameCoverTypes coverType);
        
        void AddManually(Game game);
        void AddManually(string gameName, string gameEntryID,
            string nickName,
            string lanchExePath, string lanchParameters,
            string workPath,
            GameDistributionPlatforms distribution,
            GameCoverTypes coverType);

        /// <summary>
        /// A failed manual add has only the Game overload and adds a free-text description.
        /// </summary>
        void AddManuallyFailed(Game game, string description);

        void Change(Game game);
        void Change(string gameName, string gameEntryID,
            string nickName,
            string lanchExePath, string lanchParameters,
            string workPath,
            GameGroups group, 
            GameDistributionPlatforms distribution,
            GameCoverTypes coverType);

        /// <summary>
        /// This overload takes its cover type from the shared interfaces namespace, while the flat
        /// Delete below uses this module's own GameCoverTypes.
        /// </summary>
        void Delete(Game game, MelraZo.Interfaces.Games.Models.GameCoverTypes coverType);

        void Delete(string gameName, string gameEntryID,
            string nickName,
            string lanchExePath, string lanchParameters,
            string workPath,
            GameDistributionPlatforms distribution,
            GameCoverTypes coverType);
    }
}
