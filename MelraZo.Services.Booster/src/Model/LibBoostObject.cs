/*
 * Base for the boost entries, carrying the NeedBoost flag they share.
 */
namespace MelraZo.Services.Booster.Model
{
    public class LibBoostObject
    {
        public bool NeedBoost { get; set; }
    }
}
