namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to log.
    /// </summary>
    public interface IJsLogger
    {
        /// <summary>
        /// Lets the page's script write to the host log at the chosen level.
        /// </summary>
        void Info(string content);

        void Debug(string content);

        void Warn(string content);

        void Error(string content);
    }
}
