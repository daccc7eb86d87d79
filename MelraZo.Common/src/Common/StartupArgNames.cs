/*
 * Command-line switches looked for at startup, written with their leading dash.
 */
namespace MelraZo.Common.Common
{
    public static class StartupArgNames
    {
        public const string AutoRun = "-autorun";
        public const string Systray = "-systray";
    }
}
