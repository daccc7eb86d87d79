/*
 * Tweak actions: import, export, custom or recommended optimization, and the two reverts.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum TweaksActionTypes
    {
        Import,
        Export,
        CustomOptimized,
        RecommendedOptimized,
        RevertToWindowsDefault,
        RevertToIxtelinDefault,
    }
}
