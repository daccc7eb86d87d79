/*
 * Creates a borderless, fully transparent window that is left out of the taskbar. On load it hides
 * itself and binds a WindowMessageHelper to itself. It passes that helper to the shared view
 * model's Initlize and only then makes the view model its data context. Closing is deferred until
 * asynchronous cleanup has finished.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Windows;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.GameCaster.Host
{

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            InitializeComponent();
            this.AllowsTransparency = true;
            this.WindowStyle = WindowStyle.None;
            this.Opacity = 0;
            ShowInTaskbar = false;
            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;
        }

        private async void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The handler unsubscribes and cancels this close so CleanupAsync can finish before
            // the explicit Shutdown. Without the cancel, the window would close while cleanup is
            // still pending.
            this.Closing -= MainWindow_Closing;
            e.Cancel = true;
            Common.FPSService.Instance.PrintLog("Host Closing", false);
            await FPSService.Instance.CleanupAsync();
            Application.Current.Shutdown();            
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Hide();
            WindowMessageHelper helper = new WindowMessageHelper();
            System.IntPtr ptr = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            helper.SetHandle(this);

            ViewModel.MainViewModel.Instance.Initlize(helper);

            this.DataContext = ViewModel.MainViewModel.Instance;
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The comparison is with false, so an indeterminate (null) checkbox still scrolls to
            // the end.
            if (chkAutoScroll.IsChecked==false) return;
            var textBox = sender as TextBox;
            textBox.ScrollToEnd();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clears the displayed log by setting the bound Logs property to null.
            ViewModel.MainViewModel.Instance.Logs = null;
        }
    }
}
