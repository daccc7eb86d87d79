// Plain stand-in for CefSharp's Cef, CefSettings and cookie manager (the Chromium engine): there is
// no engine, so initializing only records the settings.
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly ICookieManager _cookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings, bool shutdownOnProcessExit, bool performDependencyCheck)
        {
            IsInitialized = settings != null;
            return IsInitialized;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return _cookieManager;
        }

        /// <summary>
        /// No page is ever loaded, so there are no cookies to delete.
        /// </summary>
        private class CookieManager : ICookieManager
        {
            public Task<int> DeleteCookiesAsync(string url, string name)
            {
                return Task.FromResult(0);
            }
        }
    }

    public interface ICookieManager
    {
        Task<int> DeleteCookiesAsync(string url, string name);
    }

    public class CefSettings
    {
        public string CachePath { get; set; }

        public bool MultiThreadedMessageLoop { get; set; }

        public bool WindowlessRenderingEnabled { get; set; }

        public string BrowserSubprocessPath { get; set; }

        public string UserAgent { get; set; }

        public int RemoteDebuggingPort { get; set; }

        public void SetOffScreenRenderingBestPerformanceArgs()
        {
        }
    }
}
