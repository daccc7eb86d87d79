/*
 * In-game action kinds: get, set, reset, record and stream, numbered 0 to 4.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public enum ActionType
    {
        Get,
        Set,
        Reset,
        Record,
        Stream
    }
}
