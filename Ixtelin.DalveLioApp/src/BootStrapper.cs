/*
 * Prism bootstrapper using Unity. Base Run calls the CreateShell and InitializeModules overrides,
 * so RunWithUninstall stores both flags before calling Run.
 */
namespace Ixtelin.DalveLioApp
{
    using System.Windows;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.UnityExtensions;
    using Microsoft.Practices.Unity;
    using Ixtelin.DalveLioCommon;

    public class BootStrapper : UnityBootstrapper
    {
        private bool canShowDevice;

        private bool isUninstallFlag;

        public void RunWithUninstall(bool isUninstall, bool canShowDevice)
        {
            this.isUninstallFlag = isUninstall;
            this.canShowDevice = canShowDevice;
            this.Run();
        }

        /// <summary>
        /// The shell returned here is a splash screen, shown immediately.
        /// </summary>
        protected override System.Windows.DependencyObject CreateShell()
        {
            var splashScreen = this.Container.Resolve<ShellSplashScreen>();
            splashScreen.Show();
            return splashScreen;
        }

        protected override void InitializeModules()
        {
            IModule mainModule;
            if (this.isUninstallFlag)
            {
                mainModule = this.Container.Resolve<MainModuleUninstall>();
            }
            else
            {
                mainModule = this.Container.Resolve<MainModule>();
            }

            // Registered after the module is resolved, so the module's constructor cannot receive
            // it, but Initialize and later resolutions can.
            this.Container.RegisterInstance("CanShowDevice", this.canShowDevice);
            mainModule.Initialize();
        }
    }
}
