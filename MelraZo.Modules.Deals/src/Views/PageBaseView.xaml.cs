/*
 * Provides a reusable WPF page that embeds a CefSharp browser, shows a busy indicator while it
 * loads and exposes host services to page script. Unlike the widget, it has no view model and no
 * MEF export, and its constructor only builds the UI and sets the busy state. The owner must call
 * InitializeJsObject with a dialog handler and the navigating page before the page loads. Release
 * has an empty body, so it leaves the browser as it is.
 */
using CefSharp.Wpf;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Games;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Toolkit.Controls;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Navigation Classes.
    /// </summary>
    public partial class PageBaseView : UserControl, IJCurrentPage, Common.Common.IRelease
    {
        #region Fields

        /// <summary>
        /// Holds the last value given to IsBusy; the indicator can lag behind it while an update is
        /// queued on the dispatcher.
        /// </summary>
        bool _isBusy;

        #endregion

        #region CTORs
        /// <summary>
        /// Default ctor.
        /// </summary>
        public PageBaseView()
        {
            InitializeComponent();
            // Busy from the start; only a LoadingStateChanged with IsLoading false clears it, and
            // that handler exists only after InitializeJsObject has subscribed it.
            IsBusy = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get/Set whether window is Busy or not.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // The setter can be reached from a CEF thread through the loading handler, and the
                // Busy control may only be changed on its dispatcher thread, hence the direct path
                // and the BeginInvoke path.
                if (this.Dispatcher.CheckAccess())
                {
                    if (_isBusy)
                    {
                        Busy.IsIndeterminate = true;
                        Busy.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Busy.IsIndeterminate = false;
                        Busy.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                     {
                         if (_isBusy)
                         {
                             Busy.IsIndeterminate = true;
                             Busy.Visibility = Visibility.Visible;
                         }
                         else
                         {
                             Busy.IsIndeterminate = false;
                             Busy.Visibility = Visibility.Collapsed;
                         }
                     }));
                }
            }
        }

        #endregion
        /// <summary>
        /// Each call adds another LoadingStateChanged subscription, so call it once, and before the
        /// underlying browser is created, as CefSharp binding requires.
        /// </summary>
        public void InitializeJsObject(IJsDialog jsDialog, PageBase pageBase)
        {
            this.CefBrowser.LoadingStateChanged += CefBrowser_LoadingStateChanged;

            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoAccountService, new JsAccountService(CefBrowser));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoSettings, new JsSettings());
            // The dialog and navigation objects wrap the caller's jsDialog and pageBase, so script
            // calls made under these names reach the owning page rather than a view model.
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoDialog, new JsDialog(jsDialog));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoClipboard, new JsClipboard());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoOutBrowser, new JsOutBrowser());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoNavigationService, new JsNavigationService(pageBase));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoMessageBox, new JsMessageBox(CefBrowser));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoCurrentPage, new JsCurrentPage(this));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoEvents, new JsEvents());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoLogger, new JsLogger());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoGamesService, new JsGameService());
            this.CefBrowser.RegisterJsObject(CefJsNames.IxtelinCenter, new JsIxtelinCenter());
        }

        void CefBrowser_LoadingStateChanged(object sender, CefSharp.LoadingStateChangedEventArgs e)
        {
            // IsLoading true shows the indicator and false hides it.
            IsBusy = e.IsLoading;
        }

        public void Release()
        {
        }

    }

}
