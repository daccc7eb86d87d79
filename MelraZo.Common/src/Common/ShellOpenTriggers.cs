/*
 * Values naming what caused the shell to open, such as notifications, login, autostart, the
 * systray or a manual launch.
 */
namespace MelraZo.Common.Common
{
    public enum ShellOpenTriggers
    {
        GameReportNotification,
        ThirdpartyAccountLogin,
        BoosterRestore,
        AutoStart,
        External,
        Systray,
        Other,
        AppLaunchManual,
        RewardsHomePageNotification
    }
}
