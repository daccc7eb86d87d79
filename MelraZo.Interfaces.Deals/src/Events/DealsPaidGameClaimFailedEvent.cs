/*
 * Payload and Prism event for a failed paid-game claim, holding the entry Guid, the game name, the
 * causing exception, the trigger and the ZSilver values.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;
using System;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsPaidGameClaimFailedData
    {
        /// <summary>
        /// exception can be any type; nothing here limits it to the DealsNetException family or
        /// rejects null.
        /// </summary>
        public DealsPaidGameClaimFailedData(Guid entryID, string gameName, Exception exception, ClaimTriggers trigger, PaidZSilver zsilver)
        {
            GameEntryID = entryID;
            GameName = gameName;
            Exception = exception;
            Trigger = trigger;
            // Always starts false. Callers set it afterwards through the public setter, unlike the
            // identity fields, which only the constructor sets.
            IsNetworkError = false;
            ZSilver = zsilver;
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
        public Exception Exception
        {
            get;
            private set;
        }
        public ClaimTriggers Trigger
        {
            get;
            private set;
        }
        public bool IsNetworkError
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike GameEntryID and Trigger, this can be replaced after construction.
        /// </summary>
        public PaidZSilver ZSilver
        {
            get;
            set;
        }
    }

    public class DealsPaidGameClaimFailedEvent : PubSubEvent<DealsPaidGameClaimFailedData>
    {
    }
}
