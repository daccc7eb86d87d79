/*
 * The two kinds of deals feedback: cover or price.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum DealsFeedbackTypes
    {
        Cover,
        Price
    }
}
