/*
 * Chat event kinds: Join, Part and Message, numbered 0 to 2.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public enum ChatAction
    {
        Join,
        Part,
        Message
    }
}
