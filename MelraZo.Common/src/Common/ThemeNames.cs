/*
 * The two UI themes that can be chosen, light and dark.
 */
namespace MelraZo.Common.Common
{
    public enum ThemeNames
    {
        Light,
        Dark
    }
}
