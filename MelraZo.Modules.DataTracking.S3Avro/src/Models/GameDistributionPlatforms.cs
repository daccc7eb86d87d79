/*
 * Distribution sources for a game, including direct installs and an unknown fallback.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameDistributionPlatforms
    {
        Direct, 
        Origin,
        Steam,
        GameFly,
        Playfire,
        BattleNet,
        Uplay,
        Unkown
    }
}
