/*
 * Looks up a streaming account from a key the user types and stores it locally. Button_Click
 * disables the button, shows the busy overlay and awaits GetAccountInfoByKey, which issues a GET
 * to a fixed base address with the key appended and maps the JSON reply onto a ThirdpartAccount.
 * When an account comes back, it is serialized into the Thirdpart storage folder and the hosting
 * view model is closed. Any exception is logged rather than shown. Button_Click_1 only closes the
 * view model.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MelraZo.Interfaces.Account.Model;
using Ixtelin.Common.Storage;
using Newtonsoft.Json.Linq;
using System.ComponentModel.Composition;
using MelraZo.Common.Logging;

namespace MelraZo.Services.Account.ThirdPartAccountLoginWin
{
    /// <summary>
    /// AzubuLoginWin.xaml 的交互逻辑
    /// </summary>
    [Export("Account_AzubuLogin")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AzubuLoginWin : UserControl
    {
        private LoginWinViewModel vm;
        public AzubuLoginWin()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public AzubuLoginWin(LoginWinViewModel vm) : this()
        {
            this.vm = vm;
            this.DataContext = vm;
        }

        private async Task<ThirdpartAccount> GetAccountInfoByKey(string key)
        {
            var http = new HttpClient();
            var request = new HttpRequestMessage(
                HttpMethod.Get,
                string.Format("{0}{1}", "http://web-api.azubu.tv/stream/broadcaster-key/", key));

            var response = await http.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();

                var json = JObject.Parse(str);
                // The reply is accepted only when its root object has exactly one property. For
                // example, {"data":{...}} passes, but a root that carries a second property
                // returns null. The stream fields are then read from the "data" child.
                if (json.Count == 1)
                {
                    var account = new ThirdpartAccount()
                    {
                        Platform = ThirdpartPlatforms.Azubu
                    };
                    var data = json["data"];
                    account.Rtmp = data["stream_url"].ToString();
                    account.StreamKey = data["stream_name"].ToString();
                    account.SourceInputKey = key;
                    account.UserName = data["user_name"].ToString();
                    return account;
                }
            }
            // Null is returned both for a non-success status and for an unexpected shape. The
            // caller treats null as "no account", so nothing is saved and the view stays open.
            return null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The async lambda runs on the UI thread. Each await resumes there, so the later
            // control updates are made on the thread that owns the controls.
            Dispatcher.BeginInvoke((Action)(async () =>
            {
                var btn = sender as Button;
                btn.IsEnabled = false;
                gdBuzy.Visibility = Visibility.Visible;
                cbBuzy.IsIndeterminate = true;
                var key = txtBox.Text;
                try
                {
                    var account = await GetAccountInfoByKey(key);
                    if (account != null)
                    {
                        // The stored file is named after the platform enum value, so the saved
                        // account is keyed by platform rather than by user.
                        StorageService.SaveFile(StorageFolders.Thirdpart, account.Platform.ToString(),
                            UtilityHelper.Serialize(account), true);
                        if (vm != null)
                            vm.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error($"GetAccountInfoByKey failed{ex.Message}{ex.StackTrace}");
                }
                
                // This runs after success, failure and exceptions alike. The busy overlay is
                // cleared, the tips are shown and the button is re-enabled in every case.
                gdBuzy.Visibility = Visibility.Collapsed;
                cbBuzy.IsIndeterminate = false;
                tips.Visibility = Visibility.Visible;
                btn.IsEnabled = true;
            }));
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (vm != null)
                    vm.Close();
            }));
        }
    }
}
