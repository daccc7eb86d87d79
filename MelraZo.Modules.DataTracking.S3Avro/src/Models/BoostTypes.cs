/*
 * Boost triggers, split between automatic and manual, together with the place each was started
 * from.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum BoostTypes
    {
        AutoViaMainUI,
        AutoViaExternally, 
        ManuallyViaMainUI,
        ManuallyViaSystray,
        ManuallyViaKeyboardShortcut
    }
}
