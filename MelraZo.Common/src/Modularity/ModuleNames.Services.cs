/*
 * Name strings for modules, in a Services group and a Modules group, each equal to its own
 * identifier. Account, Booster, Games, Gamecaster and Deals appear in both groups, once with a
 * ServiceModule suffix and once with a Module suffix. DataTrackingModule has no service
 * counterpart.
 */
namespace MelraZo.Common.Modularity
{
    public static class ModuleNames
    {
        #region Services
        public const string AccountServiceModule = "AccountServiceModule";
        public const string BoosterServiceModule = "BoosterServiceModule";
        public const string DealsServiceModule = "DealsServiceModule";
        public const string GamesServiceModule = "GamesServiceModule";
        public const string GamecasterServiceModule = "GamecasterServiceModule";
        #endregion

        #region Modules
        public const string AccountModule = "AccountModule";
        public const string BoosterModule = "BoosterModule";
        public const string GamesModule = "GamesModule";
        public const string GamecasterModule = "GamecasterModule";
        public const string DealsModule = "DealsModule";
        public const string DataTrackingModule = "DataTrackingModule";
        #endregion
    }
}
