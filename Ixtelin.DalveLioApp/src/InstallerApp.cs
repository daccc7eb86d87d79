/*
 * Starts the WPF application. On startup it lets the runtime load dependent assemblies from
 * resources embedded in this executable, reads the command-line switches and passes them to the
 * bootstrapper. Activate lets a later launch bring the running window back to the front.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using Ixtelin.DalveLioCommon;

namespace Ixtelin.DalveLioApp
{
    public class InstallerApp : Application
    {
        /// <summary>
        /// Restores the main window from minimized or maximized to normal size and brings it to the
        /// front.
        /// </summary>
        public void Activate()
        {
            MainWindow.WindowState = WindowState.Normal;
            MainWindow.Activate();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                                                       {
                                                           string resourceName = "Ixtelin.DalveLioApp.DllReferences." + new AssemblyName(args.Name).Name + ".dll";
                                                           using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                                                           {
                                                               if (stream != null && stream != Stream.Null)
                                                               {
                                                                   byte[] assemblyData = new byte[stream.Length];
                                                                   stream.Read(assemblyData, 0, assemblyData.Length);
                                                                   return Assembly.Load(assemblyData);
                                                               }
                                                               return null;
                                                           }
                                                       };

            // Switches must match exactly, including case, so "/U" or "-u" does not select
            // uninstall mode.
            bool isUninstallMode = e.Args.Any(a => a.Equals("/uninstall") || a.Equals("/u"));
            bool isShowDevice = e.Args.Any(a => a.Equals("/showdevice"));

            ResourceDictionaryInitializer.Initialize();
            BootStrapperInitializer.Initialize(isUninstallMode, isShowDevice);
        }
    }
}
