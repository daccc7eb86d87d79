/*
 * Sharing targets: Facebook 0, Youtube 1, Twitter 2.
 */
namespace Ixtelin.GameCaster.Common.Models
{
    public enum SharePlatform
    {
        Facebook,
        Youtube,
        Twitter
    }
}
