/*
 * Debug window that reads three GameCaster properties and shows them in a text box. It refreshes
 * the text each time the window is activated or deactivated.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.GameCaster.GamecasterViewer
{
    /// <summary>
    /// TestWindow.xaml 的互動邏輯
    /// </summary>
    public partial class TestWindow : Window
    {
        public TestWindow()
        {
            InitializeComponent();
            this.Activated += Window_Activated;
            // Deactivation runs the same handler, so the properties are read again when focus
            // leaves the window.
            this.Deactivated += Window_Activated;
        }

        /// <summary>
        /// The three reads are awaited one after another, and the text box is set only after all of
        /// them finish.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var viewportWnd = await Common.SingletonBase<XSplitGameCasterEx>.Instance.GetGameCasterProperty("console\\viewport-wnd");
            var outputWnd = await Common.SingletonBase<XSplitGameCasterEx>.Instance.GetGameCasterProperty("console\\output-wnd");
            var gamelist = await Common.SingletonBase<XSplitGameCasterEx>.Instance.GetGameCasterProperty("game\\list");

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("console\\viewport-wnd:{0}", viewportWnd);
            sb.AppendLine();
            sb.AppendFormat("console\\output-wnd:{0}", outputWnd);
            sb.AppendLine();
            sb.AppendFormat("gamelist:{0}", gamelist);
            txtBox.Text = sb.ToString();
        }

        private async void Window_Activated(object sender, EventArgs e)
        {
            // The click handler never reads its arguments, so passing nulls works. It is async
            // void and is not awaited here.
            Button_Click(null,null);
        }
    }
}
