/*
 * Action kinds for profile records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ProfileActionTypes
    {
        Changed,
        Init
    }
}
