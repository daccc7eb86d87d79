/*
 * System cleaner actions: starting, cancelling or completing a scan, and starting, stopping or
 * completing a clean.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SystemCleanerActionTypes
    {
        StartScan,
        CancelScan,
        CompleteScan,
        StartClean,
        StopClean,
        CompleteClean
    }    
}
