/*
 * Action kinds for game library records. They match the add, remove, manual add, failed add,
 * delete, change and init events.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameInformationActionTypes
    {
        AddToFavorite, 
        RemoveFromFavorite,
        AddManually,
        AddManuallyFailed,
        Delete,
        Changed,
        Init
    }
}
