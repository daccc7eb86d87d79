/*
 * UI sources for events; the order and spelling match the UITypes symbols in Window's schema.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum UITypes
    {
        MainUI,
        SystrayMiniWindow,
        Systray,
        SystemCleanerNotification,
        Auto
    }
}
