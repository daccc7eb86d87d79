/*
 * Event data carrying a single flag saying whether the user is now considered idle.
 */
using System;

namespace MelraZo.Common.Common
{
    public class UserIdleStateChangedEventArgs : EventArgs
    {
        public UserIdleStateChangedEventArgs(bool isIdle)
        {
            IsIdle = isIdle;
        }

        public bool IsIdle { get; private set; }
    }
}
