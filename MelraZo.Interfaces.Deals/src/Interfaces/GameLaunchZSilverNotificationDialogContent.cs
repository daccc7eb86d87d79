/*
 * Wraps one entry Guid that only the constructor sets; Guid.Empty is accepted like any other
 * value.
 */
using System;

namespace MelraZo.Interfaces.Deals.Interfaces
{
    public class GameLaunchZSilverNotificationDialogContent
    {
        public GameLaunchZSilverNotificationDialogContent(Guid entryID)
        {
            EntryID = entryID;
        }
        public Guid EntryID
        {
            get; private set;
        }
    }
}
