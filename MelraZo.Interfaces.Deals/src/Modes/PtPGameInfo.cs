/*
 * Links an entry Guid to a per-minute ZSilver rate and a PtPGameFlags value; all are
 * auto-properties with no validation.
 */
using System;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class PtPGameInfo
    {
        public Guid EntryID
        {
            get;
            set;
        }

        public double MinutelyZSilverRate
        {
            get;
            set;
        }

        public PtPGameFlags Flag
        {
            get;
            set;
        }
    }
}
