/*
 * Adapts Prism's logging calls onto the inherited IxtelinLogger level methods and writes each
 * level's text to a log4net logger named "MelraZoLogger". Log picks a level from the Prism
 * category, and the protected overrides pass text to log4net only when that level is enabled.
 */
using System;
using log4net;
using log4net.Appender;
using Microsoft.Practices.Prism.Logging;
using Ixtelin.Common.Logging;

namespace MelraZo
{
    /// <summary>
    /// Bridges Prism's ILoggerFacade onto the shared IxtelinLogger, and writes each level through a
    /// log4net logger named "MelraZoLogger".
    /// </summary>
    public class MelraZoLogger : IxtelinLogger, ILoggerFacade
    {
        /// <summary>
        /// Fetched once per instance by a fixed name, so log4net configuration for "MelraZoLogger"
        /// decides which levels are enabled.
        /// </summary>
        private ILog _innerLogger;

        public MelraZoLogger()
        {
            _innerLogger = LogManager.GetLogger("MelraZoLogger");
        }

        #region ILoggerFacade 成员

        /// <summary>
        /// The priority argument is never read. Category.Exception maps to Error, and any value
        /// outside the four named cases falls back to Info.
        /// </summary>
        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Debug:
                    Debug(message);
                    break;
                case Category.Exception:
                    Error(message);
                    break;
                case Category.Info:
                    Info(message);
                    break;
                case Category.Warn:
                    Warn(message);
                    break;
                default:
                    Info(message);
                    break;
            }
        }

        #endregion ILoggerFacade 成员

        /// <summary>
        /// Each override checks log4net's level flag before writing, so a disabled level drops the
        /// message.
        /// </summary>
        protected override void OnDebug(string log)
        {
            if (_innerLogger.IsDebugEnabled)
            {
                _innerLogger.Debug(log);
            }
        }

        #region Protected Functions

        protected override void OnError(string log)
        {
            if (_innerLogger.IsErrorEnabled)
            {
                _innerLogger.Error(log);
            }
        }

        protected override void OnInfo(string log)
        {
            if (_innerLogger.IsInfoEnabled)
            {
                _innerLogger.Info(log);
            }
        }

        protected override void OnWarn(string log)
        {
            if (_innerLogger.IsWarnEnabled)
            {
                _innerLogger.Warn(log);
            }
        }

        #endregion Protected Functions
    }
}
