/*
 * Buffers game-library analytics events in memory and writes them out as Avro files. Each public
 * method turns one action (launch, favourite toggle, manual add, failed manual add, change,
 * delete, initial state, FPS sample) into a model record and appends it to one of four lists under
 * a single lock. The Game overloads flatten the library object into strings and analytics enums
 * through the three mapping helpers, then forward to the string overloads that build the record.
 * SerializeAvroDataToFileAync copies all lists under the lock and starts one write per non-empty
 * list, each to its own file in Directory. Clear empties every list under the same lock.
 */
using MelraZo.Interfaces.Games;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GameCoverType = MelraZo.Interfaces.Games.Models.GameCoverTypes;
using GameCoverTypes = MelraZo.Modules.DataTracking.S3Avro.Models.GameCoverTypes;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    /// <summary>
    /// Maps the games library platform onto the analytics distribution platform; Unkown stays
    /// Unkown and any unlisted platform is recorded as Direct.
    /// </summary>
    static class GameCategoryExtensions
    {
        public static GameDistributionPlatforms ToGameDistributionPlatforms(this GamePlatforms category)
        {
            switch (category)
            {
                case GamePlatforms.Unkown: return GameDistributionPlatforms.Unkown;
                case GamePlatforms.Origin: return GameDistributionPlatforms.Origin;
                case GamePlatforms.Steam: return GameDistributionPlatforms.Steam;
                case GamePlatforms.GameFly: return GameDistributionPlatforms.GameFly;
                default: return GameDistributionPlatforms.Direct;
            }
        }
    }

    /// <summary>
    /// Favourite wins over hidden: a game that is both IsFavorited and IsHidden maps to Favorite. A
    /// hidden game that is not favourited is recorded as Deleted, and everything else as Normal.
    /// </summary>
    static class GameGroupTypeExtensions
    {
        public static GameGroups ToGameGroups(MelraZo.Interfaces.Games.Models.Game game)
        {
            if (game.IsFavorited)
            {
                return GameGroups.Favorite;
            }
            else if (game.IsHidden)
            {
                return GameGroups.Deleted;
            }
            else
            {
                return GameGroups.Normal;
            }
        }
    }

    /// <summary>
    /// GameCoverType (singular) is an alias for the library enum and GameCoverTypes for the
    /// analytics model enum. This maps the first onto the second name by name, and any value
    /// outside the three listed becomes Icon.
    /// </summary>
    static class GameCoverTypeExtensions
    {
        public static GameCoverTypes ToGameCoverType(this GameCoverType value)
        {
            switch (value)
            {
                case GameCoverType.Icon:
                    return GameCoverTypes.Icon;
                case GameCoverType.DefaultCover:
                    return GameCoverTypes.DefaultCover;
                case GameCoverType.CustomCover:
                    return GameCoverTypes.CustomCover;
                default:
                    return GameCoverTypes.Icon;
            }
        }
    }

    class GameDetectModule : BaseDetectModule, IGameDetectModule
    {
        /// <summary>
        /// The one lock guarding all four lists. Every Add, the snapshot in
        /// SerializeAvroDataToFileAync and Clear take it, so no two callers touch a List&lt;T&gt;
        /// at once, since List&lt;T&gt; is not thread safe.
        /// </summary>
        private readonly object _syncRoot = new object();
        
        private IList<LaunchGame> _lanchGames = new List<LaunchGame>();
        private IList<GameInformation> _gameInfos = new List<GameInformation>();
        private IList<ClientManager> _distributionClientInstallations = new List<ClientManager>();
        private IList<MelraZo.Modules.DataTracking.S3Avro.Models.FPSRecord> _fpsRecords = new List<MelraZo.Modules.DataTracking.S3Avro.Models.FPSRecord>();

        /// <summary>
        /// Each buffer has its own fixed file name under Directory, so every serialization into the
        /// same Directory targets the same four paths.
        /// </summary>
        private const string LanchGameAvroFileName = @"LanchGame.avro";
        private const string GameInformationAvroFileName = @"GameInformation.avro";
        private const string GameDistributionClientInstallationFileName = @"GameDistributionClientInstallation.avro";
        private const string FPSRecordFileName = @"FPSRecord.avro";

        public override Task SerializeAvroDataToFileAync()
        {
            var lanchGameAvroFileName = Path.Combine(Directory, LanchGameAvroFileName);
            var gameInformationAvroFileName = Path.Combine(Directory, GameInformationAvroFileName);
            var gameDistributionClientInstallationFileName = Path.Combine(Directory, GameDistributionClientInstallationFileName);
            var fpsRecordFileName = Path.Combine(Directory, FPSRecordFileName);
            LaunchGame[] lanchGames;
            GameInformation[] gameInfos;
            ClientManager[] distributionClientInstallations;
            MelraZo.Modules.DataTracking.S3Avro.Models.FPSRecord[] fpsRecords;
            // The lists are copied under the lock and written outside it. The serializer then
            // works on arrays that later Add calls cannot change, and callers adding records are
            // not held up while the files are written.
            lock (_syncRoot)
            {
                // The arrays are sized to the current counts so CopyTo fills them exactly. Sizing
                // and copying under the same lock keeps an Add from growing a list in between,
                // which would leave CopyTo without enough room and make it throw.
                lanchGames = new LaunchGame[_lanchGames.Count];
                gameInfos = new GameInformation[_gameInfos.Count];
                distributionClientInstallations = new ClientManager[_distributionClientInstallations.Count];
                fpsRecords = new MelraZo.Modules.DataTracking.S3Avro.Models.FPSRecord[_fpsRecords.Count];

                _lanchGames.CopyTo(lanchGames, 0);
                _gameInfos.CopyTo(gameInfos, 0);
                _distributionClientInstallations.CopyTo(distributionClientInstallations, 0);
                _fpsRecords.CopyTo(fpsRecords, 0);
            }

            // Only non-empty snapshots get a write, so an empty buffer leaves its file untouched.
            // The writes are started one after another without awaiting, so they run concurrently.
            List<Task> tasks = new List<Task>();
            if (lanchGames.Length > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(lanchGames, S3AvroService.Metas, lanchGameAvroFileName));
            }

            if (gameInfos.Length > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(gameInfos, S3AvroService.Metas, gameInformationAvroFileName));
            }

            if (distributionClientInstallations.Length > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(distributionClientInstallations, S3AvroService.Metas, gameDistributionClientInstallationFileName));
            }

            if (fpsRecords.Length > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(fpsRecords, S3AvroService.Metas, fpsRecordFileName));
            }

            // Task.WhenAll finishes when every started write has finished and carries their
            // exceptions. With nothing to write, an already completed task is returned so callers
            // can await either way.
            return tasks.Count > 0 ? Task.WhenAll(tasks) : Task.FromResult<object>(null);
        }

        /// <summary>
        /// Empties all four buffers in one locked step, so no Add lands between clearing one list
        /// and the next.
        /// </summary>
        public override void Clear()
        {
            lock (_syncRoot)
            {
                _lanchGames.Clear();
                _gameInfos.Clear();
                _distributionClientInstallations.Clear();
                _fpsRecords.Clear();
            }
        }

        /// <summary>
        /// The record is stored as given, with no null check.
        /// </summary>
        public void AddFPSRecord(MelraZo.Modules.DataTracking.S3Avro.Models.FPSRecord record)
        {
            lock (_syncRoot)
            {
                _fpsRecords.Add(record);
            }
        }
        
        /// <summary>
        /// Null names become empty strings and both times go through S3AvroFormater.FormatDate. The
        /// record is built outside the lock, so only the list append is serialized.
        /// </summary>
        public void LaunchGame(string gameName, string gameEntryID, DateTime startUTCTime, DateTime endUTCTime, GameLaunchingMechanisms launchingMechanism)
        {
            var model =
                new LaunchGame
                {
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    StartTime = S3AvroFormater.FormatDate(startUTCTime),
                    EndTime = S3AvroFormater.FormatDate(endUTCTime),
                    Mechanism = launchingMechanism
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _lanchGames.Add(model);
            }
        }

        /// <summary>
        /// Null text fields become empty. The ID is written in GUID format "D": 32 hex digits
        /// grouped 8-4-4-4-12 with hyphens. The platform and cover type are mapped to the analytics
        /// enums. game.Cover is dereferenced here, so it must be set.
        /// </summary>
        public void AddToFavourite(MelraZo.Interfaces.Games.Models.Game game)
        {
            AddToFavourite(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(game.Cover.CoverType));
        }

        /// <summary>
        /// Records an AddToFavorite action with Group fixed to Favorite, whatever the caller
        /// passes. Timestamp is taken when this method runs.
        /// </summary>
        public void AddToFavourite(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = MelraZo.Modules.DataTracking.S3Avro.Models.GameGroups.Favorite,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.AddToFavorite,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// Same flattening as AddToFavourite(Game), including the read of game.Cover.CoverType.
        /// </summary>
        public void RemoveFromFavourite(MelraZo.Interfaces.Games.Models.Game game)
        {
            RemoveFromFavourite(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(game.Cover.CoverType));
        }

        /// <summary>
        /// Group is fixed to Normal here. A hidden game that loses its favourite status is
        /// therefore recorded as Normal, where ToGameGroups would give Deleted.
        /// </summary>
        public void RemoveFromFavourite(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = MelraZo.Modules.DataTracking.S3Avro.Models.GameGroups.Normal,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.RemoveFromFavorite,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// Group is computed by ToGameGroups, so the row reflects the game's current favourite and
        /// hidden flags rather than a fixed group.
        /// </summary>
        public void Init(MelraZo.Interfaces.Games.Models.Game game)
        {
            Init(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameGroupTypeExtensions.ToGameGroups(game),
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(game.Cover.CoverType));
        }

        /// <summary>
        /// Stores the caller's group unchanged with ActionType Init. Each call appends a new row;
        /// earlier rows for the same game are not replaced.
        /// </summary>
        public void Init(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = group,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.Init,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// Builds the record directly so it can carry the caller's description, and it is the only
        /// action here whose Description is not always empty. A null game.Cover is recorded as Icon
        /// instead of being dereferenced. Group comes from the game's flags through ToGameGroups.
        /// </summary>
        public void AddManuallyFailed(MelraZo.Interfaces.Games.Models.Game game, string description)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = game.Name ?? string.Empty,
                    GameEntryID = game.ID.GameGUID.ToString("D"),
                    Nickname = game.NickName ?? string.Empty,
                    LaunchExePath = game.LaunchPath ?? string.Empty,
                    LaunchParameters = game.LaunchParams ?? string.Empty,
                    WorkPath = game.WorkDirectory ?? string.Empty,
                    Group = GameGroupTypeExtensions.ToGameGroups(game),
                    DistributionPlatform = GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                    ActionType = GameInformationActionTypes.AddManuallyFailed,
                    CoverType = game.Cover == null ? GameCoverTypes.Icon : game.Cover.CoverType.ToGameCoverType(),
                    Description = description ?? string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// Same flattening as the other Game overloads, and game.Cover must be non-null.
        /// </summary>
        public void AddManually(MelraZo.Interfaces.Games.Models.Game game)
        {
            AddManually(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(game.Cover.CoverType));
        }

        /// <summary>
        /// Manual additions are recorded with Group Normal regardless of the game's favourite or
        /// hidden flags.
        /// </summary>
        public void AddManually(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = MelraZo.Modules.DataTracking.S3Avro.Models.GameGroups.Normal,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.AddManually,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// Like Init(Game), Group comes from ToGameGroups, so a favourited game that is also hidden
        /// is recorded as Favorite.
        /// </summary>
        public void Change(MelraZo.Interfaces.Games.Models.Game game)
        {
            Change(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameGroupTypeExtensions.ToGameGroups(game),
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(game.Cover.CoverType));
        }

        /// <summary>
        /// Each change appends a new Changed row, so three edits to one game produce three rows
        /// with their own timestamps.
        /// </summary>
        public void Change(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameGroups group, GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = group,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.Changed,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }

        /// <summary>
        /// The cover type comes from the coverType argument instead of game.Cover, so this overload
        /// never reads game.Cover.
        /// </summary>
        public void Delete(MelraZo.Interfaces.Games.Models.Game game, GameCoverType coverType)
        {
            Delete(
                game.Name ?? string.Empty,
                game.ID.GameGUID.ToString("D"),
                game.NickName ?? string.Empty,
                game.LaunchPath ?? string.Empty,
                game.LaunchParams ?? string.Empty,
                game.WorkDirectory ?? string.Empty,
                GameCategoryExtensions.ToGameDistributionPlatforms(game.Platform),
                GameCoverTypeExtensions.ToGameCoverType(coverType));
        }

        /// <summary>
        /// Group is fixed to Deleted with ActionType Delete, whatever state the caller's game was
        /// in.
        /// </summary>
        public void Delete(string gameName, string gameEntryID, string nickName, string lanchExePath, string lanchParameters, string workPath,
            GameDistributionPlatforms distribution, GameCoverTypes coverType)
        {
            var model =
                new GameInformation
                {
                    Timestamp = S3AvroFormater.GetUtcNow(),
                    GameName = gameName ?? string.Empty,
                    GameEntryID = gameEntryID ?? string.Empty,
                    Nickname = nickName ?? string.Empty,
                    LaunchExePath = lanchExePath ?? string.Empty,
                    LaunchParameters = lanchParameters ?? string.Empty,
                    WorkPath = workPath ?? string.Empty,
                    Group = MelraZo.Modules.DataTracking.S3Avro.Models.GameGroups.Deleted,
                    DistributionPlatform = distribution,
                    ActionType = GameInformationActionTypes.Delete,
                    CoverType = coverType,
                    Description = string.Empty
                };

            // Sync code scope.
            lock (_syncRoot)
            {
                _gameInfos.Add(model);
            }
        }
    }
}
