/*
 * Action kinds for video setting records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum VideoSettingActionTypes
    {
        Changed,
        Init
    }
}
