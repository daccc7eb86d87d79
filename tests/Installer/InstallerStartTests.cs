using System;
using System.IO;
using System.Linq;
using System.Windows;
using Ixtelin.DalveLioApp;
using Ixtelin.DalveLioCommon;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.Practices.Unity;
using Xunit;

namespace MelraZo.Tests.Installer
{
    /// <summary>
    /// The installer's start: the mode flags (from /uninstall, /u, /showdevice) pick the install or the
    /// uninstall module, which registers its services and the mode.
    /// </summary>
    public class InstallerStartTests : IDisposable
    {
        [Theory]
        [InlineData(false, true, typeof(DynamicProductInitializationViewModel))]
        [InlineData(true, false, typeof(UninstallProductInitializationViewModel))]
        public void FlagsPickTheModule(bool isUninstall, bool canShowDevice, Type initializationViewModel)
        {
            var bootStrapper = new WindowlessBootStrapper();

            // Without windows there are no regions (and under Mono no views): the module stops after
            // registering its services, when it fills the regions.
            Assert.NotNull(Record.Exception(() => bootStrapper.RunWithUninstall(isUninstall, canShowDevice)));

            var container = bootStrapper.Container;
            Assert.Equal(isUninstall, container.Resolve<bool>("IsUninstallMode"));
            Assert.Equal(canShowDevice, container.Resolve<bool>("CanShowDevice"));
            Assert.Equal(initializationViewModel, container.Registrations.Single(r => r.RegisteredType == typeof(IProductInitializationViewModel)).MappedToType);
        }

        /// <summary>The module configures the installer's log file: close and delete it.</summary>
        public void Dispose()
        {
            var root = ((Hierarchy)LogManager.GetRepository(typeof(MainModule).Assembly)).Root;
            var appender = root.GetAppender("DalveLioFile") as FileAppender;
            if (appender != null)
            {
                var file = appender.File;
                root.RemoveAppender(appender);
                appender.Close();
                File.Delete(file);
            }
        }

        /// <summary>The bootstrapper with no splash window (no WPF under Mono).</summary>
        private class WindowlessBootStrapper : BootStrapper
        {
            protected override DependencyObject CreateShell()
            {
                return null;
            }
        }
    }
}
