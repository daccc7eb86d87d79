using System;

namespace MelraZo.Toolkit.Interactivity
{
    public class AppNotificationNotRreadCountArgs : EventArgs
    {
        public AppNotificationNotRreadCountArgs(int notReadCount)
        {
            NotReadCount = notReadCount;
        }

        public int NotReadCount { get; private set; }
    }
}
