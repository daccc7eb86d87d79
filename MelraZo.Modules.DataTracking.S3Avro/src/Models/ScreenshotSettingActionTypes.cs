/*
 * Action kinds for screenshot setting records: changed or initial set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ScreenshotSettingActionTypes
    {
        Changed,
        Init
    }
}
