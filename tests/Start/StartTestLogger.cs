using System.Reflection;
using Ixtelin.Common.Logging;
using MelraZo.Common.Logging;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// LogService needs a logger before MelraZo.Common's and MelraZo's code logs; this one drops the lines.
    /// </summary>
    internal class StartTestLogger : IxtelinLogger
    {
        private static readonly object _lock = new object();
        private static bool _isInitialized;

        public static void EnsureInitialized()
        {
            lock (_lock)
            {
                // A logger set by another test is kept.
                if (!_isInitialized && typeof(LogService).GetField("_logger", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
                {
                    LogService.Initialize(new StartTestLogger());
                }
                _isInitialized = true;
            }
        }

        protected override void OnDebug(string log) { }

        protected override void OnInfo(string log) { }

        protected override void OnWarn(string log) { }

        protected override void OnError(string log) { }
    }
}
