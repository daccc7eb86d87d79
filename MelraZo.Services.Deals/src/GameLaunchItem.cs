/*
 * Holds the state of one tracked game launch: its IDs, platform, timestamps, and flags for whether
 * start, end and claim sends succeeded. The time checks compare DateTime.Now with the stored
 * timestamps, and DateTime.MinValue stands for a timestamp that was never set. Clone gives a
 * separate copy of all of this state.
 */
using System;
using MelraZo.Interfaces.Games;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Services.Deals
{
    public class GameLaunchItem
    {
        public int RewardID { get; set; }
        public string Name { get; set; }
        public GamePlatforms Platform
        {
            get { return _platform; }
            set
            {
                _platform = value;
            }
        }
        public Guid EntryID { get; set; }
        public Guid SessionID { get; set; }
        public Guid? NewSessionID { get; set; }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public DateTime ExpectClaimTime
        {
            get { return _expectClaimTime; }
            set { _expectClaimTime = value; }
        }

        public DateTime LastSendTime
        {
            get { return _lastSendTime; }
            set { _lastSendTime = value; }
        }

        public bool IsSendStartSuccessed { get; set; }
        public bool IsSendEndSuccessed { get; set; }
        public bool IsClaimAsGameEnd { get; set; }
        public bool IsPreviousIdleStateSendFailed { get; set; }
        public bool IsPreviousAppRun { get; set; }
        public bool IsClaimFailed { get; set; }

        public bool MaybeEarnedZSilver { get; set; }

        /// <summary>
        /// Both Unkown and Direct give an empty string, and any other platform gives its enum name,
        /// so callers cannot tell those two apart from the result.
        /// </summary>
        public string GetPlatformString()
        {
            if (Platform == GamePlatforms.Unkown || Platform == GamePlatforms.Direct)
                return string.Empty;
            else
                return Platform.ToString();
        }

        /// <summary>
        /// The doubled braces print literal braces. NewSessionID and the six Is flags are left out
        /// of this text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{{Name:{0}, Platform:{1}, EntryID:{2}, SessionID:{3}, RewardID:{4}, StartTime:{5}, ExpectClaimTime:{6}, LastSendTime:{7}, MaybeEarnedZSilver:{8}}}",
				this.Name,
                this.Platform,
                this.EntryID,
                this.SessionID,
                this.RewardID,
                this.StartTime,
                this.ExpectClaimTime,
                this.LastSendTime,
                this.MaybeEarnedZSilver);
        }

        /// <summary>
        /// Copies every property one by one, so a new property must also be added here or clones
        /// will quietly drop it.
        /// </summary>
        public GameLaunchItem Clone()
        {
            return new GameLaunchItem
            {
                RewardID = this.RewardID,
                Name = this.Name,
                EntryID = this.EntryID,
                Platform = this.Platform,
                SessionID = this.SessionID,
                NewSessionID = this.NewSessionID,
                ExpectClaimTime = this.ExpectClaimTime,
                StartTime = this.StartTime,
                IsSendStartSuccessed = this.IsSendStartSuccessed,
                IsSendEndSuccessed = this.IsSendEndSuccessed,
                IsClaimAsGameEnd = this.IsClaimAsGameEnd,
                IsPreviousIdleStateSendFailed = this.IsPreviousIdleStateSendFailed,
                IsPreviousAppRun = this.IsPreviousAppRun,
                IsClaimFailed = this.IsClaimFailed,
                MaybeEarnedZSilver = this.MaybeEarnedZSilver,
                LastSendTime = this.LastSendTime
            };
        }

        /// <summary>
        /// Uses local time, so ExpectClaimTime must be local too. Because the test is &gt;=, a
        /// claim time of Monday 10:00 counts as expired from Wednesday 10:00. An unset MinValue
        /// gives a huge difference, so it always counts as expired.
        /// </summary>
        public bool IsClaimTimeExpired()
        {
            DateTime now = DateTime.Now;
            return now - ExpectClaimTime >= TimeSpan.FromHours(48);
        }

        /// <summary>
        /// The MinValue guard stops an unset start time from looking a very long time ago. With a
        /// start of 12:00:00, the result is false at 12:00:59 and true at 12:01:00.
        /// </summary>
        public bool IsLaunchTimeCanClaim()
        {
            if (StartTime == DateTime.MinValue)
                return false;

            DateTime now = DateTime.Now;
            return now - StartTime >= TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// A true MaybeEarnedZSilver skips the timing test. Otherwise the last send must have been
        /// set and be at least a minute old.
        /// </summary>
        public bool ShouldEarnZSilver()
        {
            if (MaybeEarnedZSilver)
                return true;

            if (LastSendTime == DateTime.MinValue)
                return false;

            DateTime now = DateTime.Now;
            return now - LastSendTime >= TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Platform starts as Direct, so GetPlatformString returns an empty string until a concrete
        /// platform is assigned.
        /// </summary>
        private GamePlatforms _platform = GamePlatforms.Direct;
        /// <summary>
        /// These MinValue defaults are the "not set" values that the time checks test for.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        private DateTime _expectClaimTime = DateTime.MinValue;
        private DateTime _lastSendTime = DateTime.MinValue;
    }
}
