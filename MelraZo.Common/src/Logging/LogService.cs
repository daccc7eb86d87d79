/*
 * Forwards Debug, Info, Warn and Error messages to one IIxtelinLogger held in a static field,
 * which Initialize must set before any message is logged. The optional Caller parameters are
 * filled in at each call site with the calling member's name and its source file and position, so
 * callers pass only the message. Supplying those arguments explicitly replaces that location with
 * whatever is passed.
 */
using System.Runtime.CompilerServices;
using Ixtelin.Common.Logging;

namespace MelraZo.Common.Logging
{
    public static class LogService
    {
        /// <summary>
        /// Shared by every caller in the process; a later Initialize replaces it for all of them.
        /// </summary>
        private static IIxtelinLogger _logger;

        public static void Initialize(IIxtelinLogger logger)
        {
            _logger = logger;
        }

        public static void Debug(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            _logger.Debug(message, callerName, callerFilePath, callerLineNumber);
        }

        public static void Error(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            _logger.Error(message, callerName, callerFilePath, callerLineNumber);
        }

        public static void Info(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            _logger.Info(message, callerName, callerFilePath, callerLineNumber);
        }

        public static void Warn(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            _logger.Warn(message, callerName, callerFilePath, callerLineNumber);
        }
    }
}
