/*
 * Plain data holder pairing a game category's id with its name.
 */
namespace Ixtelin.GameCaster.StreamingWrappers
{
    public class HitboxGame
    {
        public string Category_id { get; set; }
        public string Category_name { get; set; }
    }
}
