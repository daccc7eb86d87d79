/*
 * Wishlist action kinds for the deals area: add or remove.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum DealsWishlistActionTypes
    {
        Add,
        Remove
    }
}
