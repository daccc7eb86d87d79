using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Serializer;
using RigManagedInit;
using System;
using System.Windows;

namespace Ixtelin.GameCaster.GamecasterViewer
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
#if !x86
            Rig.Managed_IGL_LoadDependencies();
#endif
            if (e.Args != null && e.Args.Length > 0)
            {

                Ixtelin.GameCaster.GamecasterViewer.MainWindow.ParentProcessName = e.Args[0];
                Ixtelin.GameCaster.GamecasterViewer.MainWindow.ParentProcessIntptr = new IntPtr(Int32.Parse(e.Args[1]));
                var tempStr = System.Uri.UnescapeDataString(e.Args[2]);
                var config = JsonHelper.JsonDeserialize<ConsoleViewerConfig>(tempStr);
                Ixtelin.GameCaster.GamecasterViewer.MainWindow.Config = config;

                ChangeTheme(config.Theme);
            }
            base.OnStartup(e);

            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        void ChangeTheme(string theme)
        {
            int Themecount = this.Resources.MergedDictionaries.Count - 1;
            string uri = "/Ixtelin.Theme;component/Light/All.xaml";
            switch (theme)
            {
                case "Light":
                    uri = "/Ixtelin.Theme;component/Light/All.xaml";
                    break;
                case "Dark":
                    uri = ("/Ixtelin.Theme;component/Dark/All.xaml");
                    break;
            }
            this.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri(uri, UriKind.RelativeOrAbsolute),
            });
            this.Resources.MergedDictionaries.RemoveAt(Themecount);
        }

        protected override void OnExit(ExitEventArgs e)
        {
#if !x86
            Rig.Managed_IGL_UnloadDependencies();
#endif
            base.OnExit(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Ixtelin.GameCaster.GamecasterViewer.MainWindow.PrintLog(string.Format("{0} {1}", nameof(CurrentDomain_UnhandledException), e + " " + e?.ExceptionObject));
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Ixtelin.GameCaster.GamecasterViewer.MainWindow.PrintLog(string.Format("{0} {1}", nameof(App_DispatcherUnhandledException), e + " " + e?.Exception?.Message));
        }

    }
}
