/*
 * Payload and Prism event with the same entry Guid, game name and trigger fields as the claimed
 * and claim-failed payloads, but no ZSilver or exception data. All three values are fixed by the
 * constructor.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;
using System;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsPaidGameClaimingData
    {
        public DealsPaidGameClaimingData(Guid entryID, string gameName, ClaimTriggers trigger)
        {
            GameEntryID = entryID;
            GameName = gameName;
            Trigger = trigger;
        }
        public string GameName
        {
            get;
            private set;
        }
        public Guid GameEntryID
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

    public class DealsPaidGameClaimingEvent : PubSubEvent<DealsPaidGameClaimingData>
    {
    }
}
