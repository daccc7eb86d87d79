/*
 * Lets the user enter an RTMP address and stream key by hand for one streaming platform and save
 * them as a ThirdpartAccount. The importing constructor pre-fills the view model's RTMP address.
 * Button_Click opens a guide page through explorer and ignores any failure. Button_Click_1 checks
 * the two bound text boxes for validation errors and requires a non-empty key. Invalid input shows
 * the tip and stops; otherwise the account is stored under the platform name and the view model is
 * closed. Button_Click_2 only closes.
 */
using MelraZo.Interfaces.Account.Model;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
namespace MelraZo.Services.Account.ThirdPartAccountLoginWin
{
    /// <summary>
    /// DouyuLoginWin.xaml 的交互逻辑
    /// </summary>
    [Export("Account_DouyuLogin")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DouyuLoginWin : UserControl
    {
        private LoginWinViewModel vm;

        public DouyuLoginWin()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public DouyuLoginWin(LoginWinViewModel vm) : this()
        {
            this.vm = vm;
            // The address is set before DataContext is assigned, so the bound RTMP box shows it
            // from the start.
            this.vm.RtmpURL = "rtmp://send1.douyu.com/live";
            this.DataContext = vm;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Process.Start("explorer.exe", "http://guide.example/streamGuide/douyu.html");
                }
                catch
                {

                }
            }));
        }

        private void Button_Click_1(object sender, RoutedEventArgs ert)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Either box reporting a binding validation error, or an empty key, blocks saving.
                bool flag = Validation.GetHasError(this.txtRTMP) || Validation.GetHasError(this.txtKey) || string.IsNullOrEmpty(vm.StreamKey);

                tip.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
                if (flag) return;

                ThirdpartAccount account = new ThirdpartAccount();
                // No lookup takes place here, so the user name is a fixed label.
                account.UserName = "Douyu";
                account.Platform = ThirdpartPlatforms.Douyu;
                account.Rtmp = vm.RtmpURL;
                account.StreamKey = vm.StreamKey;
                Ixtelin.Common.Storage.StorageService.TrySaveFile(Ixtelin.Common.Storage.StorageFolders.Thirdpart, account.Platform.ToString(), UtilityHelper.Serialize(account), true);

                if (vm != null)
                    vm.Close();
            }));
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (vm != null)
                    vm.Close();
            }));
        }
    }
}
