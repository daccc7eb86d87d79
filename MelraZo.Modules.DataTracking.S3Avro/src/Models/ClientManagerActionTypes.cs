/*
 * Action kinds for client manager records: install or cancel.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ClientManagerActionTypes
    {
        Install,
        Cancel
    }
}
