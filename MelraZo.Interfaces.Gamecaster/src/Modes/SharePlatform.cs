/*
 * Upload targets; UploadingObject publishes the chosen value's ToString() as the platform string.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    public enum SharePlatform
    {
        Youtube,
        Facebook
    }
}
