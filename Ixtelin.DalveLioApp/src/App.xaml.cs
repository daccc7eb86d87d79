/*
 * Entry point: it creates the user's standard shell folders if they are missing, sets up fatal
 * logging for any unhandled exception, then passes the command-line arguments to
 * SingleInstanceManager. Windows Forms exceptions are set to propagate so that they reach the
 * AppDomain handler. log4net is configured inside that handler, from an embedded resource, only
 * once an exception actually occurs.
 */
namespace Ixtelin.DalveLioApp
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using log4net;
    using log4net.Config;
    using Ixtelin.DalveLioCommon;

    public partial class App
    {
        private App()
        {
            this.InitializeComponent();
        }

        [STAThread]
        private static void Main(string[] args)
        {

            try
            {
                // With SpecialFolderOption.Create, each folder is created if it does not exist.
                // Any failure is ignored so startup continues.
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);
                Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic, Environment.SpecialFolderOption.Create);
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.Create);
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);

            }
            catch (Exception)
            {
            }

            // Without this setting, UI-thread exceptions would be routed to
            // Application.ThreadException instead of the AppDomain handler below.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                ILog logger = null;

                try
                {
                    using (Stream configStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ixtelin.DalveLioApp.config.log4net"))
                    {
                        // A missing resource yields null, so logger stays null and nothing is
                        // logged.
                        if (configStream != Stream.Null && configStream != null)
                        {
                            // Set before Configure so the property is already present when the
                            // configuration is read.
                            log4net.GlobalContext.Properties["LogPath"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                            XmlConfigurator.Configure(configStream);
                            logger = LogManager.GetLogger("DalveLio");
                        }
                    }
                }
                catch (Exception)
                {
                    logger = new EmptyLogger();
                }

                // Null only when the resource stream was missing.
                if (logger != null)
                {
                    logger.Fatal("Unhandled Exception", (Exception)e.ExceptionObject);
                }
            };

            var bootstrapper = new SingleInstanceManager();
            bootstrapper.Run(args);
        }
    }
}
