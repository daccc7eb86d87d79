using MelraZo.Common.Events;
using MelraZo.Interfaces.Booster.Event;

namespace MelraZo.Services.Booster
{
    public class BoostServiceBase
    {
        #region Variables

        // Callback function called by native code
        protected NativeDllCrashedCallback _nativeDllCrashedCallback = null;

        #endregion

        #region Constructors

        public BoostServiceBase()
        {
            // Keeping the delegate in a field keeps it from being garbage-collected while native
            // code may still call it; a delegate held only by native code could be collected.
            _nativeDllCrashedCallback = HandleNativeDllCrashedCallback;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises an event via prism indicating a native dll has crashed and passes the remote file path for where the log was saved
        /// </summary>
        /// <param name="LogPath">Path of the saved log</param>
        private void RaiseDLLCrashedEvent(string LogPath)
        {
            // If GetEvent returns null, nothing is published and the crash goes unreported.
            EventService.GetEvent<BoostNativeDllCrashedEvent>()?.Publish(LogPath);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Overrides must call the base method, or subscribers never receive the dump path.
        /// </summary>
        protected virtual void HandleNativeDllCrashedCallback(string minidumpFilePath)
        {
            RaiseDLLCrashedEvent(minidumpFilePath);
        }

        #endregion
    }
}
