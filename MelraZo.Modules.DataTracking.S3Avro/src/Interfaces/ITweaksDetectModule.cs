/*
 * Tracking contract for tweaks: optimization flagged as custom or not, reverting to either
 * default, and import and export.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface ITweaksDetectModule : IDetectModule
    {
        void Optimize(bool isCustom);

        void RevertToWindowsDefault();
        void RevertToIxtelinDefault();

        void ImportTweaks();
        void ExportTweaks();
    }
}
