using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelraZo.Common.Common
{
    public static class FeedbackDataHelper
    {
        /// <summary>
        /// The log files sent with a feedback: every *.log in the program's Log folder, the crash
        /// log among them; an empty list when there is none.
        /// </summary>
        public static List<string> GetFeedbackDataFiles()
        {
            string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            if (!Directory.Exists(logDirectory))
            {
                return new List<string>();
            }
            return Directory.GetFiles(logDirectory, "*.log", SearchOption.TopDirectoryOnly).ToList();
        }
    }
}
