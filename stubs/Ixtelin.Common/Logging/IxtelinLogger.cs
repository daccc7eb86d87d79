// Stand-in for Ixtelin.Common.Logging.IxtelinLogger of the maker's Ixtelin.Common library.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Ixtelin.Common.Logging
{
    /// <summary>
    /// Base logger: formats the message with time, thread and caller, then hands the line to the
    /// derived class's On* method of the same level.
    /// </summary>
    public abstract class IxtelinLogger : IIxtelinLogger
    {
        public void Debug(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            OnDebug(Format(message, callerName, callerFilePath, callerLineNumber));
        }

        public void Info(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            OnInfo(Format(message, callerName, callerFilePath, callerLineNumber));
        }

        public void Warn(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            OnWarn(Format(message, callerName, callerFilePath, callerLineNumber));
        }

        public void Error(string message,
            [CallerMemberName] string callerName = "",
            [CallerFilePath] string callerFilePath = "",
            [CallerLineNumber] int callerLineNumber = 0)
        {
            OnError(Format(message, callerName, callerFilePath, callerLineNumber));
        }

        protected abstract void OnDebug(string log);

        protected abstract void OnInfo(string log);

        protected abstract void OnWarn(string log);

        protected abstract void OnError(string log);

        private static string Format(string message, string callerName, string callerFilePath, int callerLineNumber)
        {
            return string.Format("[{0}] [{1}:{2}] {3}: {4}",
                Thread.CurrentThread.ManagedThreadId,
                Path.GetFileName(callerFilePath ?? string.Empty),
                callerLineNumber,
                callerName,
                message);
        }
    }
}
