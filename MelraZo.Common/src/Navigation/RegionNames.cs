/*
 * Region name strings, each equal to its own identifier; Settings has the same value as
 * PageNames.Settings.
 */
namespace MelraZo.Common.Navigation
{
    public static class RegionNames
    {
        public const string FirstNavigationBar = "FirstNavigationBar";
        public const string SecondNavigationBar = "SecondNavigationBar";
        public const string FirstToolbar = "FirstToolbar";
        public const string SecondToolbar = "SecondToolbar";
        public const string Main = "Main";
        public const string Settings = "Settings";
    }
}
