/*
 * Event data carrying one line of diagnostic text from the LogPrint event of
 * UserIdleStateDetector.
 */
using System;

namespace MelraZo.Common.Common
{
    public class UserIdleStateDetectorLogEventArgs : EventArgs
    {
        public UserIdleStateDetectorLogEventArgs(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }
    }
}
