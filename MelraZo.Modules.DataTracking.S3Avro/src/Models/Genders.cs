/*
 * Gender values recorded for a profile.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum Genders
    {
        Male,
        Female
    }
}
