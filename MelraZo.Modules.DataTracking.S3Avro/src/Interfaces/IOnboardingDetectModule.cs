/*
 * Tracking contract for onboarding: closing the introduction, and opening, finishing or skipping a
 * named feature.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IOnboardingDetectModule : IDetectModule
    {
        void IntroductionClosed();
        void FeatureOpened(string featureName);
        void FeatureBeenGoThrough(string featureName);
        void FeatureSkipped(string featureName);
    }
}
