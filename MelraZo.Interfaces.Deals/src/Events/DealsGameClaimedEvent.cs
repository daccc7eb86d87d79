/*
 * Defines a Prism event whose payload holds a paid-game claim: the game entry Guid, the name, the
 * ZSilver amounts and the trigger. These values are set only through the constructor. The event
 * class is named DealsPaidGameClaimedEvent, which differs from the file name.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;
using System;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsPaidGameClaimedEvent : PubSubEvent<DealsPaidGameClaimedData>
    {
    }

    public class DealsPaidGameClaimedData
    {
        /// <summary>
        /// No argument is checked, so a null name or zsilver reaches subscribers as is.
        /// </summary>
        public DealsPaidGameClaimedData(Guid gameEntryID, string gameName, PaidZSilver zsilver, ClaimTriggers trigger)
        {
            GameEntryID = gameEntryID;
            GameName = gameName;
            ZSilver = zsilver;
            Trigger = trigger;
        }
        public Guid GameEntryID
        {
            get;
            private set;
        }
        public string GameName
        {
            get;
            private set;
        }
        public PaidZSilver ZSilver
        {
            get;
            private set;
        }
        public ClaimTriggers Trigger
        {
            get;
            private set;
        }
    }
}
