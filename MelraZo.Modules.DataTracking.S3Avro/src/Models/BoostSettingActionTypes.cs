/*
 * Action kinds for boost setting records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum BoostSettingActionTypes
    {
        Changed,
        Init
    }
}
