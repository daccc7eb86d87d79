/*
 * Unknown is -1, so Text is 0 and is the value of any unset Encoding.
 */
namespace MelraZo.Interfaces.Account.Model
{
    public enum UserSettingEncoding
    {
        Unknown = -1,
        Text,
        Binary,
    }
}
