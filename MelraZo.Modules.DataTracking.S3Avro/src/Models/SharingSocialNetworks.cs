/*
 * Social networks that content can be shared to.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SharingSocialNetworks
    {
        Facebook, 
        YouTube,
        Twitter
    }
}
