// Stand-in for Ixtelin.Common.Logging.IIxtelinLogger of the maker's Ixtelin.Common library.
namespace Ixtelin.Common.Logging
{
    /// <summary>
    /// A logger that takes the caller's member name, file and line with each message.
    /// </summary>
    public interface IIxtelinLogger
    {
        void Debug(string message, string callerName, string callerFilePath, int callerLineNumber);

        void Info(string message, string callerName, string callerFilePath, int callerLineNumber);

        void Warn(string message, string callerName, string callerFilePath, int callerLineNumber);

        void Error(string message, string callerName, string callerFilePath, int callerLineNumber);
    }
}
