/*
 * Simple game save actions: a manual sync, or turning game saves on or off.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameSaveSimpleActionTypes
    {
        ManualSync,
        EnableGameSave,
        DisableGameSave
    }
}
