/*
 * System cleaner notification actions: showing and closing the notification, the clean outcomes
 * started from it, and opening the cleaner.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SystemCleanerNotificationActionTypes
    {
        Show,
        Close,
        StartClean,
        CancelClean,
        CompleteClean,
        CustomClean,
        OpenSystemCleaner
    }
}
