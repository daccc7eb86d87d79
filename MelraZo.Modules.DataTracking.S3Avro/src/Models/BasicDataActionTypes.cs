/*
 * Action kinds for basic data records: a change or the initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum BasicDataActionTypes
    {
        Changed,
        Init
    }
}
