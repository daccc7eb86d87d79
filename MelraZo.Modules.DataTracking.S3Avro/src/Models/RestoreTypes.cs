/*
 * Restore triggers: automatic, or manual from the main UI, the systray or a keyboard shortcut.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum RestoreTypes
    {
        Auto,
        ManuallyViaMainUI,
        ManuallyViaSystray,
        ManuallyViaKeyboardShortcut
    }
}
