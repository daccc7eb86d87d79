/*
 * Scheduled system cleaner actions: starting or completing a scan or a clean.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SystemCleanerScheduleActionTypes
    {
        StartScan,
        CompleteScan,
        StartClean,
        CompleteClean
    }
}
