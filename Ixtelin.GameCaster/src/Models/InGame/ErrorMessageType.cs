/*
 * In-game error message kinds; DriveNotExist is pinned to 0.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public enum ErrorMessageType
    {
        DriveNotExist = 0,
    }
}
