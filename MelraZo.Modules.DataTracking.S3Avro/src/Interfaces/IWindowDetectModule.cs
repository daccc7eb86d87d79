/*
 * Tracking contract for main window state changes. Each method names both the action and its
 * source: the main UI, the systray, the systray mini window, or automatic.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IWindowDetectModule : IDetectModule
    {
        void MaximumViaMainUI();
        void NormalSizeViaMainUI();
        void HideViaMainUI();
        void HideViaAuto();
        void ShowViaSystray();
        void ShowViaSystrayMinWindow();
        void ShowViaAuto();
    }
}
