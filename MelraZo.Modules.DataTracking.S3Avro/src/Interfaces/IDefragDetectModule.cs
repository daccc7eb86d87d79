/*
 * Tracking contract recording defrag runs and the adding of custom folders.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IDefragDetectModule : IDetectModule
    {
        void PerformDefrag();
        void AddCustomFolder();
    }
}
