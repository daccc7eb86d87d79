/*
 * Extends the CefSharp WPF browser with four additions: load-error tracking, a refresh command
 * that disables itself, a record of bound JavaScript objects, and its own character-input path.
 * LoadError stores the last failure that is not Aborted, and the next FrameLoadStart consumes it.
 * That handler decides whether the failure belongs to the URL now starting in the main frame, then
 * on the UI thread updates the read-only IsLoadError property and raises FrameLoadError.
 * RefreshCommand sets IsDuringRefresh while a reload is issued, so its own CanRefresh turns false.
 * Typed text is sent to the browser adapter as WM_CHAR key events from OnPreviewTextInput, and
 * SourceHook returns before the base hook for WM_CHAR window messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CefSharp.Internals;
using CefSharp.Wpf;
using Microsoft.Practices.Prism.Commands;
using MelraZo.Common.Logging;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// CefSharp 对 ChromiumWebBrowser 进一步包装
    /// 增加以下功能：
    /// 1.添加对页面错误的监听，方便外部处理
    /// </summary>
    public class CefBrowser : ChromiumWebBrowser
    {
        /// <summary>
        /// Win32 message id for a translated character. It is used both to send characters to the
        /// adapter and to recognise the window messages that SourceHook stops.
        /// </summary>
        public  const        int              WM_CHAR   = 0x0102;
        /// <summary>
        /// Most recent load failure other than Aborted. CefBrowser_LoadError sets it and every
        /// FrameLoadStart clears it, so each failure is judged against at most one later frame
        /// start.
        /// </summary>
        private              LoadErrorEventArgs _loadErrorInfo;
        /// <summary>
        /// Read-only, so only code holding the key (this class or subclasses) can set it. The
        /// change callback fires only when the stored value actually changes.
        /// </summary>
        protected static readonly DependencyPropertyKey IsLoadErrorPropertyKey = DependencyProperty.RegisterReadOnly("IsLoadError", typeof(bool), typeof(CefBrowser), new PropertyMetadata(false, IsLoadErrorChangedInner));
        public static readonly DependencyProperty IsLoadErrorProperty = IsLoadErrorPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey IsDuringRefreshPropertyKey = DependencyProperty.RegisterReadOnly("IsDuringRefresh", typeof(bool), typeof(CefBrowser), new PropertyMetadata(false, IsDuringRefreshChanged));
        public static readonly DependencyProperty IsDuringRefreshProperty = IsDuringRefreshPropertyKey.DependencyProperty;

        private DelegateCommand _refreshCommand;

        static CefBrowser()
        {
        }

        private List<object> _registeredJsList = new List<object>();

        public CefBrowser()
        {
            // These handlers may not run on the WPF UI thread, which is why FrameLoadStart checks
            // Dispatcher access before touching dependency properties.
            LoadError += CefBrowser_LoadError;
            FrameLoadStart += CefBrowser_FrameLoadStart;
            FrameLoadEnd += CefBrowser_FrameLoadEnd;
            LoadingStateChanged += CefBrowser_LoadingStateChanged;
        }

        #region ReadOnly property: IsLoadError

        /// <summary>
        /// 是否否加载发生错误   
        /// 具体错误信息可通过事件 <see cref="FrameLoadError"/> 中 ErrorText 属性获取
        /// </summary>
        public bool IsLoadError
        {
            get { return (bool)GetValue(IsLoadErrorProperty); }
            protected set { SetValue(IsLoadErrorPropertyKey, value); }
        }

        private static void IsLoadErrorChangedInner(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = (CefBrowser)obj;
            control.OnIsLoadErrorChangedInner((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// Subclasses can override this to react to the change. Calling the base raises
        /// IsLoadErrorChanged, whose listeners must read IsLoadError because the event carries no
        /// values.
        /// </summary>
        protected virtual void OnIsLoadErrorChangedInner(bool newValue, bool oldValue)
        {
            OnIsLoadErrorChanged();
        }

        public event EventHandler IsLoadErrorChanged;

        private void OnIsLoadErrorChanged()
        {
            var handler = IsLoadErrorChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region EventHandlers
        /// <summary>
        /// Frame加载失败时会触发，取值通过 IsLoadError=true 来判断
        /// </summary>
        public event EventHandler<FrameLoadErrorEventArgs> FrameLoadError;

        private void OnFrameLoadError(FrameLoadErrorEventArgs e)
        {
            var handler = FrameLoadError;
            handler?.Invoke(this, e);
        }
        #endregion

        #region IsDuringRefresh

        /// <summary>
        /// 是否正在刷新
        /// </summary>
        public bool IsDuringRefresh
        {
            get { return (bool)GetValue(IsDuringRefreshProperty); }
            protected set { SetValue(IsDuringRefreshPropertyKey, value); }
        }

        private static void IsDuringRefreshChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var cefBrowser = (CefBrowser)obj;
            cefBrowser.OnIsDuringRefreshChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        protected virtual void OnIsDuringRefreshChanged(bool newValue, bool oldValue)
        { }

        #endregion

        #region Commands

        /// <summary>
        /// 刷新Web的命令
        /// </summary>
        public ICommand RefreshCommand
        {
            // Created lazily, so RaiseRefreshCanExecuteChanged has nothing to notify until the
            // command has been read once.
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand(Refresh, CanRefresh);
                }
                return _refreshCommand;
            }
        }

        // 销毁以避免CefSharp的奇怪bug
        private async void Refresh()
        {
            try
            {
                // 简单判断是否可以refresh
                if (CanRefreshInner() == false)
                {
                    return;
                }
                // Setting the flag before issuing the reload makes CanRefresh false and, through
                // RaiseCanExecuteChanged, disables bound controls until the finally block clears
                // it.
                SetIsDuringRefresh(true);
                // 优先使用reload命令,不行就closeBrowser... 参考CefSharp源码.
                ICommand reloadCommand = ReloadCommand;
                if (reloadCommand != null)
                {
                    // When reload cannot run, falls back to Stop, yields once to the dispatcher
                    // and retries the reload. If it still cannot run, nothing more is tried.
                    if (reloadCommand.CanExecute(null))
                    {
                        reloadCommand.Execute(null);
                    }
                    else
                    {
                        ICommand closeBrowserCommand = StopCommand;
                        if (closeBrowserCommand != null && closeBrowserCommand.CanExecute(null))
                        {
                            closeBrowserCommand.Execute(null);
                            // 必须要让出控制权，否则奇怪的问题？？？
                            await Task.Delay(1);
                            if (reloadCommand.CanExecute(null))
                            {
                                reloadCommand.Execute(null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here because an async void method has no caller to receive
                // them.
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Runs after the reload call or, in the Stop path, after the yield and retry, so
                // the flag returns to false on every exit path.
                SetIsDuringRefresh(false);
            }
        }

        /// <summary>
        /// 刷新Web的Command
        /// </summary>
        /// <returns></returns>
        private bool CanRefresh()
        {
            // The command-level check looks only at the flag. Refresh also requires GetBrowser()
            // to be non-null and returns silently otherwise.
            return IsDuringRefresh == false;
        }

        private bool CanRefreshInner()
        {
            return (IsDuringRefresh == false) && (GetBrowser() != null);
        }

        private void SetIsDuringRefresh(bool isDuring)
        {
            this.IsDuringRefresh = isDuring;
            this.RaiseRefreshCanExecuteChanged();
        }

        private void RaiseRefreshCanExecuteChanged()
        {
            if (_refreshCommand != null)
            {
                _refreshCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        public T GetRegisteredJsObject<T>()
        {
            // Returns the first registered object assignable to T, in registration order. When
            // none matches it returns default(T), which is null for reference types.
            T tempRes = default(T);
            foreach (var item in _registeredJsList)
            {
                if (item is T)
                {
                    return (T)item;
                }
            }
            return tempRes;
        }

        /// <summary>
        /// Hides the base method with new, so registrations made through a ChromiumWebBrowser-typed
        /// reference skip this list. Registering the same object twice adds it twice.
        /// </summary>
        public new void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            base.RegisterAsyncJsObject(name, objectToBind, camelCaseJavascriptNames);
            _registeredJsList.Add(objectToBind);
        }

        public new void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            base.RegisterJsObject(name, objectToBind, camelCaseJavascriptNames);
            _registeredJsList.Add(objectToBind);
        }

        public void ExecuteJs(string js)
        {
            IBrowser browser = GetBrowser();
            if (browser == null)
            {
                LogService.Error("GetBrowser returned null");
                return;
            }

            IFrame mainFrame = browser.MainFrame;
            if (mainFrame == null)
            {
                LogService.Error("MainFrame is null");
                return;
            }

            try
            {
                // Fire-and-forget, so no result comes back. "about:blank" and 0 are passed as the
                // script URL and starting line number.
                mainFrame.ExecuteJavaScriptAsync(js, "about:blank", 0);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Call js failed.\r\n{0}", ex));
            }
        }

        private void CefBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
        }

        private async void CefBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // isLoadError becomes true only if the stored failure's URL equals this start's URL
            // exactly. When a browser and main frame are available, the main frame's URL must also
            // match it, ignoring case; otherwise the flag is reset to false.
            bool isLoadError = false;
            FrameLoadErrorEventArgs loadErrorArgs = null;
            if (_loadErrorInfo != null)
            {
                isLoadError = _loadErrorInfo.FailedUrl == e.Url;
                // ErrorText is the error code's enum name, a comma, then the error text. It is
                // built even when isLoadError ends up false, but FrameLoadError is raised only
                // when it is true.
                loadErrorArgs = new FrameLoadErrorEventArgs(
                    $"{_loadErrorInfo.ErrorCode},{_loadErrorInfo.ErrorText}", _loadErrorInfo.FailedUrl);
            }
            var browser = GetBrowser();
            if (browser != null)
            {
                var mainFrame = browser.MainFrame;
                if (mainFrame != null)
                {
                    if (!string.Equals(mainFrame.Url, e.Url, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isLoadError = false;
                    }
                }
            }
            // Cleared unconditionally, so a failure is never matched by a later navigation to the
            // same URL.
            _loadErrorInfo = null;
            // Dependency properties must be set on the Dispatcher's thread. The action runs inline
            // when already on that thread; otherwise it is queued and awaited.
            Action action = () =>
            {
                if (IsLoadError != isLoadError)
                {
                    IsLoadError = isLoadError;
                }
                if (isLoadError && loadErrorArgs != null)
                {
                    OnFrameLoadError(loadErrorArgs);
                }
            };
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                await Dispatcher.InvokeAsync(action);
            }
        }

        private void CefBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
        }

        private void CefBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // Aborted failures are ignored and leave any previously stored error untouched.
            if (e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }
            _loadErrorInfo = e;
            LogService.Warn(
                $"Load page failed, ErrorCode={(int)e.ErrorCode}({e.ErrorCode}), Url={e.FailedUrl}");
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Only a ManagedCefBrowserAdapter receives the raw key events. With any other adapter,
            // the text goes only to the base handler.
            var browserAdaper = ((IWebBrowserInternal)this).BrowserAdapter as ManagedCefBrowserAdapter;
            if (browserAdaper != null)
            {
                var text = e.Text;

                // Each UTF-16 code unit becomes its own WM_CHAR event, so two composed Chinese
                // characters yield two events, and a surrogate pair is sent as two halves.
                for (int i = 0; i < text.Length; i++)
                {
                    var ch = text[i];
                    browserAdaper.SendKeyEvent(CefBrowser.WM_CHAR, ch, 0);
                }
            }

            // The base still runs, so WPF input handling and other PreviewTextInput listeners see
            // the same text.
            base.OnPreviewTextInput(e);
        }

        protected override IntPtr SourceHook(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 鬼知道为什么这里加上这一段到这时候就正常.mac无法识别中文.说是CefSharp的bug.... 与   ManagedCefBrowserAdapter 基类中对 WM_CHAR 的处理冲突
            if (message == WM_CHAR)
            {
                // Returns without calling the base hook and without setting handled, so the base
                // never sees WM_CHAR. Characters reach the browser through OnPreviewTextInput
                // instead.
                return IntPtr.Zero;
            }
            return base.SourceHook(hWnd, message, wParam, lParam, ref handled);
        }   
    }

    /// <summary>
    /// Carries the combined code and text built in CefBrowser_FrameLoadStart, together with the
    /// failed URL. Both values are fixed at construction.
    /// </summary>
    public class FrameLoadErrorEventArgs : EventArgs
    {
        public FrameLoadErrorEventArgs(string errorText, string failedUrl)
        {
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorText { get; private set; }

        /// <summary>
        /// 加载失败的Url
        /// </summary>
        public string FailedUrl { get; private set; }
    }
}
