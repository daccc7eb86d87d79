/*
 * An "others" boost entry: integer ID plus inherited NeedBoost flag.
 */
namespace MelraZo.Services.Booster.Model
{
    public class BoostOthers : LibBoostObject
    {
        public int ID { get; set; }
    }
}
