/*
 * Onboarding introduction actions; the only one is closing it.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum OnboardingIntroductionActionTypes
    {
        Close
    }
}
