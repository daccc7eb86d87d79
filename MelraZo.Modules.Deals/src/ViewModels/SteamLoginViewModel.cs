/*
 * Runs the Steam OpenID sign-in in an embedded browser and takes the account id from a redirect
 * URL. Initialize must run after Brower is assigned, since it subscribes to frame loads and sets
 * the login address. The first loading frame whose URL contains the encoded /id/ marker writes the
 * id and ends the dialog.
 */
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Toolkit.Controls;
using System;
using System.Linq;
using CefSharp;
using MelraZo.Common.Common;
using System.Windows.Threading;
using System.ComponentModel.Composition;
namespace MelraZo.Modules.Deals.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class SteamLoginViewModel : DialogBase
    {
        private CefBrowser _browser;

        public CefBrowser Brower
        {
            get
            {
                return _browser;
            }
            set
            {
                _browser = value;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Subscribing before setting Address means no frame start from the initial load is
            // missed.
            _browser.FrameLoadStart += _browser_FrameLoadStart;
            _browser.Address = @"https://steamcommunity.com/openid/login?openid.ns=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0&openid.mode=checkid_setup&openid.return_to=http%3A%2F%2Fgamedeals.example&openid.realm=http%3A%2F%2Fgamedeals.example&openid.ns.sreg=http%3A%2F%2Fopenid.net%2Fextensions%2Fsreg%2F1.1&openid.claimed_id=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select&openid.identity=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select";
        }

        private void _browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            try
            {
                // Only URLs holding the percent-encoded /id/ marker are handled; all others are
                // ignored, including the starting login address.
                if (e.Url.Contains("%2Fid%2F") == false)
                {
                    return;
                }

                int startIndex = e.Url.IndexOf("%2Fid%2F");
                int endIndex = e.Url.IndexOf('&', startIndex);
                int headingLength = "%2Fid%2F".Length;

                // The id runs from just after the 8-character marker to the next '&'. For example,
                // with the marker at 40 and '&' at 55, it is the 7 characters from index 48. With
                // no '&' after the marker, IndexOf gives -1 and Substring throws into the catch
                // below.
                string id = e.Url.Substring(startIndex + headingLength, endIndex - startIndex - headingLength);

                // CefSharp raises FrameLoadStart off the WPF UI thread, so the notification update
                // and FinishInteraction are posted to the browser's dispatcher.
                _browser.Dispatcher.BeginInvoke((Action)(
                    () =>
                    {
                        if (Notification is PlatformLoginNotification)
                        {
                            (Notification as PlatformLoginNotification).UserID = id;
                        }

                        // 関係を終了する。
                        this.FinishInteraction();
                    }
                     ));
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Release是与Initialize唯一对应的方法。执行Release时必须释放所有Initialize生成的资源。
        /// </summary>
        public override void Release()
        {
            base.Release();
        }
    }
}
