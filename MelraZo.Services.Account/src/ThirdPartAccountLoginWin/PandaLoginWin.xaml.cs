/*
 * Gives the user a manual entry form for an RTMP address and stream key on one streaming platform.
 * The importing constructor seeds a default RTMP address into the shared view model, which the
 * text boxes bind to. One button opens a guide page and silently swallows launch errors. The save
 * button refuses to continue while txtRTMP or txtKey has a validation error or the key is empty,
 * and shows the tip in that case. A valid entry becomes a ThirdpartAccount that is serialized into
 * the Thirdpart folder before the view model is closed. The third button closes without saving.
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
    /// PandaLoginWin.xaml 的交互逻辑
    /// </summary>
    [Export("Account_PandaLogin")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PandaLoginWin : UserControl
    {
        private LoginWinViewModel vm;

        public PandaLoginWin()
        {
            InitializeComponent();
        }
        [ImportingConstructor]
        public PandaLoginWin(LoginWinViewModel vm) : this()
        {
            this.vm = vm;
            this.vm.RtmpURL = "rtmp://ps3.live.panda.tv/live_panda/";
            this.DataContext = vm;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Process.Start("explorer.exe", "http://guide.example/streamGuide/panda.html");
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
                bool flag = Validation.GetHasError(this.txtRTMP) || Validation.GetHasError(this.txtKey) || string.IsNullOrEmpty(vm.StreamKey);

                tip.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
                // The tip is hidden again once the input passes, so a corrected entry clears the
                // earlier warning.
                if (flag) return;

                ThirdpartAccount account = new ThirdpartAccount();
                account.UserName = "Panda.tv";
                account.Platform = ThirdpartPlatforms.Panda;
                account.Rtmp = vm.RtmpURL;
                account.StreamKey = vm.StreamKey;
                // The account is serialized under the platform enum name, which ties the stored
                // entry to the platform rather than to the fixed user name.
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
