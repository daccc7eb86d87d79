/*
 * Action kinds for FPS config records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum FPSConfigActionTypes
    {
        Changed,
        Init
    }
}
