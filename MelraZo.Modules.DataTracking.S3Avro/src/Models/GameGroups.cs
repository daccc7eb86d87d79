/*
 * Library groups a game can be in: normal, favorite, or deleted.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameGroups
    {
        Normal,
        Favorite,
        Deleted,
    }
}
