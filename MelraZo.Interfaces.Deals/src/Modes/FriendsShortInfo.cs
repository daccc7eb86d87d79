/*
 * Declares an empty class with no members; its instances carry no data.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class FriendsShortInfo
    {
    }
}
