// Plain stand-in for CefSharp's browser interfaces and event arguments (the Chromium engine).
using System;

namespace CefSharp
{
    public enum CefErrorCode
    {
        Failed = -2,
        Aborted = -3
    }

    public interface IFrame
    {
        string Url { get; }

        void ExecuteJavaScriptAsync(string code, string scriptUrl, int startLine);
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; private set; }

        public string ErrorText { get; private set; }

        public string FailedUrl { get; private set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    /// <summary>
    /// Carries no data in this stub, unlike CefSharp, whose arguments give the frame, URL and HTTP
    /// status code.
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }
}

namespace CefSharp.Internals
{
    public interface IBrowserAdapter
    {
    }

    /// <summary>
    /// The adapter to the native browser; this stand-in has none.
    /// </summary>
    public class ManagedCefBrowserAdapter : IBrowserAdapter
    {
        /// <summary>
        /// This does nothing in the stub, unlike CefSharp, which passes the key message to the
        /// browser.
        /// </summary>
        public void SendKeyEvent(int message, int wParam, int lParam)
        {
        }
    }

    public interface IWebBrowserInternal
    {
        IBrowserAdapter BrowserAdapter { get; }
    }
}
