/*
 * Dialog view model that shows a web page in a CefBrowser. View and Browser must be set before
 * PreInitialize, which sizes the view from the notification, sets the browser address and
 * subscribes to load errors. Release removes that subscription. The page calls CloseDialog and
 * SetSize, which route their work onto the browser's dispatcher. Each load failure is published as
 * a DealsWebPageLoadErrorEvent.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using MelraZo.Common.Events;
using MelraZo.Common.Navigation;
using MelraZo.Common.Logging;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Modules.Deals.Properties;
using MelraZo.Toolkit.Controls;
using MelraZo.Interfaces.Deals.Events;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DialogViewModel : DialogBase, IJsDialog
    {
        private FrameworkElement _view;
        private CefBrowser _browser;

        [ImportingConstructor]
        public DialogViewModel()
        {
        }

        public FrameworkElement View
        {
            get { return _view; }
            set { _view = value; }
        }

        public CefBrowser Browser
        {
            get { return _browser; }
            set { _browser = value; }
        }

        public override void PreInitialize()
        {
            var notification = Notification as JsDialogNotification;
            if (notification == null)
            {
                // If the notification is not a JsDialogNotification, the address is cleared and no
                // load-error handler is attached.
                _browser.Address = null;
                return;
            }

            // Set view size.
            _view.Width = notification.Width;
            _view.Height = notification.Height;

            // Set url.
            _browser.Address = notification.Url;

            // Add events.
            _browser.FrameLoadError += _browser_FrameLoadError;
        }

        public void SetResult(string result)
        {
            var notification = Notification as JsDialogNotification;
            if (notification != null)
            {
                notification.Result = result;
            }
        }

        #region IJsDialog
        public void CloseDialog(string result)
        {
            // The close is always queued with BeginInvoke, even when already on the UI thread, so
            // the caller returns before the dialog closes.
            _browser.Dispatcher.BeginInvoke(new Action(
            delegate
            {
                CloseDialogInner(result);
            }));
        }

        public void ShowDialog(string title, string url, Size size, bool isInline, Toolkit.Interactivity.InlineDialogStyles inlineDialogStyle)
        {
        }

        #endregion

        #region Inner Functions

        public void SetSize(Size size)
        {
            var dispatcher = _browser.Dispatcher;
            // When already on the dispatcher thread the resize runs at once; otherwise it is
            // queued.
            if (dispatcher.CheckAccess())
            {
                SetSizeInner(size);
            }
            else
            {
                dispatcher.InvokeAsync(() => SetSizeInner(size));
            }
        }

        #endregion

        public override void Release()
        {
            _browser.FrameLoadError -= _browser_FrameLoadError;
            base.Release();
        }

        void _browser_FrameLoadError(object sender, FrameLoadErrorEventArgs e)
        {
            Settings settings = Settings.Default;
            string url = e.FailedUrl ?? string.Empty;

            // A failed URL that contains the configured achievements path sets the flag. A null
            // failed URL or a null setting becomes an empty string first, so Contains never
            // receives null.
            bool isFromAchievementEvents = url.Contains(settings.AchievementsPath ?? string.Empty);

            DealsWebPageLoadErrorData data = new DealsWebPageLoadErrorData(e.ErrorText, e.FailedUrl, isFromAchievementEvents);
            EventService.GetEvent<DealsWebPageLoadErrorEvent>().Publish(data);
        }

        private void SetSizeInner(Size size)
        {
            // With no view, only SetSizeAction runs.
            if (_view != null)
            {
                _view.Width = size.Width;
                _view.Height = size.Height;
            }

            SetSizeAction(size);
        }

        private void CloseDialogInner(string result)
        {
            var notification = Notification as JsDialogNotification;
            if (notification != null)
            {
                // The result is stored before FinishInteraction so the requester can read it when
                // the interaction completes.
                notification.Result = result;
            }

            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }
    }
}
