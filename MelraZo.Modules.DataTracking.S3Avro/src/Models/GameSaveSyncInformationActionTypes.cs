/*
 * Game save sync record actions: a sync flag change, a save location change, or the initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameSaveSyncInformationActionTypes
    {
        ChangeIsSyncEnabled,
        ChangeSaveLocations,
        Init
    }
}
