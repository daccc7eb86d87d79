/*
 * Action kinds for deals setting records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum DealsSettingActionTypes
    {
        Changed,
        Init
    }
}
