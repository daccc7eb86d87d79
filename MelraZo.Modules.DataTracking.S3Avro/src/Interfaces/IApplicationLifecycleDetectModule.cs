/*
 * Tracking contract for application startup, which carries an edition flag, and for two quit
 * paths.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IApplicationLifecycleDetectModule : IDetectModule
    {
        void Startup(bool isProVersion);
        void QuitViaMainUI();
        void QuitViaSystray();
    }
}
