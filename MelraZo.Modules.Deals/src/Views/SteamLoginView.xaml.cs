/*
 * Login view that first clears steamcommunity.com cookies from the global CefSharp cookie store,
 * then hands its CefBrowser to the view model and binds it; Release disposes that browser.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.Toolkit.Controls;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for SteamLoginView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SteamLoginView : IRelease
    {
        public SteamLoginView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SteamLoginView(SteamLoginViewModel vm)
            : this()
        {
            ClearCoolkie();
            vm.Brower = CefBrowser;
            DataContext = vm;
        }

        public void Release()
        {
            CefBrowser.Dispose();
        }

        private void ClearCoolkie()
        {
            // Deletions for both the http and https forms of the domain are started but not
            // awaited. Any exception is logged and swallowed, so the view is still constructed.
            try
            {
                var cookieManager = CefSharp.Cef.GetGlobalCookieManager();
                cookieManager.DeleteCookiesAsync("http://.steamcommunity.com", string.Empty);
                cookieManager.DeleteCookiesAsync("https://.steamcommunity.com", string.Empty);
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }
    }
}
