/*
 * Onboarding feature actions: open, go through, or skip.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum OnboardingFeatureActionTypes
    {
        Open,
        GoThrough,
        Skip
    }
}
