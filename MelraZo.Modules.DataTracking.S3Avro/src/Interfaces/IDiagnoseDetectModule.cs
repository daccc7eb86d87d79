/*
 * Tracking contract recording that a diagnose run was performed.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IDiagnoseDetectModule : IDetectModule
    {
        void PerformDiagnose();
    }
}
