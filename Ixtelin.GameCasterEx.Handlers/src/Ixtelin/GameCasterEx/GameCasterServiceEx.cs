using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Windows;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.Windows;

namespace Ixtelin.GameCasterEx
{
    /// <summary>
    /// class GameCasterServiceEx defines the overall game caster API methods
    /// </summary>
    public class GameCasterServiceEx : SingletonBase<GameCasterServiceEx>
    {
        public GameCasterServiceEx()
        {
        }

        /// <summary>
        /// enable/disable the inter process calling
        /// </summary>
        /// <param name="enable"></param>
        public AbstractGameCasterService EnableInterProcess(bool enable)
        {
            // Each call builds a new service and never caches it, so calling twice yields two
            // independent instances rather than reusing the singleton.
            if (enable)
            {
                var msgHelper = new WindowMessageHelper();
                // Application.Current.MainWindow must already exist, so this needs a running WPF
                // application whose main window is set before enabling inter-process mode.
                msgHelper.SetHandle(Application.Current.MainWindow);
                var service = new InterProcessService(msgHelper);
                return service;
            }
            else
            {
                var service = new NativeService();
                return service;
            }
        }
    }
}
