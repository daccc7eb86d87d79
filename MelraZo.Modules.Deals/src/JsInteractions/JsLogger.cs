/*
 * Lets page script write to the application log: each of the four methods passes its text
 * unchanged to the LogService method of the same level.
 */
using MelraZo.Common.Logging;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsLogger : IJsLogger
    {
        public void Info(string content)
        {
            LogService.Info(content);
        }

        public void Debug(string content)
        {
            LogService.Debug(content);
        }

        public void Warn(string content)
        {
            LogService.Warn(content);
        }

        public void Error(string content)
        {
            LogService.Error(content);
        }
    }
}
