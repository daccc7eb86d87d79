/*
 * Hosts an embedded Chromium browser from CefSharp as a WPF widget, which MEF creates fresh for
 * each import under the contract "Deals_GameRewardWidget". The importing constructor first runs
 * the default constructor, which shows the busy indicator. It then hands the browser to the view
 * model, binds the view model as DataContext and exposes a fixed set of script objects to the
 * page. Browser loading-state events drive IsBusy, which hides the indicator once loading stops,
 * and Release disposes the browser.
 */
using CefSharp;
using CefSharp.Wpf;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Games;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Modules.Deals.ViewModels;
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
    /// Interaction logic for GameRewardWidgetView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Deals_GameRewardWidget")]
    public partial class GameRewardWidgetView : UserControl, JsInteractions.IJCurrentPage, Common.Common.IRelease
    {
        #region Fields

        /// <summary>
        /// Stays null when the parameterless constructor is used on its own, since only the
        /// importing constructor assigns it.
        /// </summary>
        GameRewardWidgetViewModel _vm;
        bool _isBusy;

        #endregion

        #region CTORs and Methods
        public GameRewardWidgetView()
        {
            InitializeComponent();
            // Starts busy so the indicator shows until the first LoadingStateChanged with
            // IsLoading false clears it.
            IsBusy = true;
        }

        [ImportingConstructor]
        public GameRewardWidgetView(GameRewardWidgetViewModel vm) : this()
        {
            vm.Browser = this.CefBrowser;
            // _vm must be assigned before InitializeJsObject below, which passes it to the
            // navigation script object.
            _vm = vm;
            this.DataContext = vm;
            InitializeJsObject();
        }
        #endregion

        /// <summary>
        /// Get/Set whether widget is Busy or not.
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
                // LoadingStateChanged can arrive off the UI thread, so the Busy control is changed
                // directly only on its dispatcher thread and is otherwise queued there.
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
                         // The queued delegate reads _isBusy when it runs, not when it was queued,
                         // so after rapid toggles every pending call applies the latest value.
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

        void CefBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            IsBusy = e.IsLoading;
        }

        public void InitializeJsObject()
        {
            this.CefBrowser.LoadingStateChanged += CefBrowser_LoadingStateChanged;


            // This runs from the constructor, before the control is loaded and its underlying
            // browser exists, which CefSharp's RegisterJsObject requires. Each CefJsNames value
            // becomes the global name page script uses to reach the object.
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoAccountService, new JsAccountService(CefBrowser));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoSettings, new JsSettings());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoClipboard, new JsClipboard());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoOutBrowser, new JsOutBrowser());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoNavigationService, new JsNavigationService(_vm));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoMessageBox, new JsMessageBox(CefBrowser));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoCurrentPage, new JsCurrentPage(this));
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoEvents, new JsEvents());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoLogger, new JsLogger());
            this.CefBrowser.RegisterJsObject(CefJsNames.MelraZoGamesService, new JsGameService());
            this.CefBrowser.RegisterJsObject(CefJsNames.IxtelinCenter, new JsIxtelinCenter());
        }

        /// <summary>
        /// This will dispose cef when page hits unloaded event.
        /// </summary>
        public void Release()
        {
            ((ChromiumWebBrowser)CefBrowser).Dispose();
        }
    }
}
