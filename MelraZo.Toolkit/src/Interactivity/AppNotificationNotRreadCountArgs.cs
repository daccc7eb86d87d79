/*
 * Carries no data: handlers read AppNotificationService.NotReadCount after the event.
 */
using System;

namespace MelraZo.Toolkit.Interactivity
{
    public class AppNotificationNotRreadCountArgs : EventArgs
    {
    }
}
