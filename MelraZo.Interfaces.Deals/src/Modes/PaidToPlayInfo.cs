/*
 * Describes one paid-to-play program: its supported PaidGame entries, widget and dashboard URLs, a
 * start and end time, a second DoubleStartTime/DoubleEndTime window, normal and featured
 * per-minute ZSilver rates, and a flag for today's depletion. All values are plain settable
 * fields, and ToString condenses the main ones into one line.
 */
using System;
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class PaidToPlayInfo
    {
        /// <summary>
        /// Created with the object and has no setter, so ToString can read its Count without a null
        /// check.
        /// </summary>
        private List<PaidGame> _supportedGameEntries = new List<PaidGame>();
        public List<PaidGame> SupportedGameEntries
        {
            get { return _supportedGameEntries; }
        }

        private int _id;
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _gameWidgetUrl;
        public string GameWidgetUrl
        {
            get { return _gameWidgetUrl; }
            set { _gameWidgetUrl = value; }
        }

        private string _dashboardUrl;
        public string DashboardUrl
        {
            get { return _dashboardUrl; }
            set { _dashboardUrl = value; }
        }

        private DateTime _startTime;
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private DateTime _endTime;
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        private DateTime _doubleStartTime;
        public DateTime DoubleStartTime
        {
            get { return _doubleStartTime; }
            set { _doubleStartTime = value; }
        }

        private DateTime _doubleEndTime;
        public DateTime DoubleEndTime
        {
            get { return _doubleEndTime; }
            set { _doubleEndTime = value; }
        }

        /// <summary>
        /// The normal and featured rates sit side by side; nothing here chooses which one applies
        /// to an entry.
        /// </summary>
        private double _minutelyZSilverRate;
        public double MinutelyZSilverRate
        {
            get { return _minutelyZSilverRate; }
            set { _minutelyZSilverRate = value; }
        }

        private double _featuredMinutelyZSilverRate;
        public double FeaturedMinutelyZSilverRate
        {
            get { return _featuredMinutelyZSilverRate; }
            set { _featuredMinutelyZSilverRate = value; }
        }

        private bool _todayZSilverDepleted;
        public bool TodayZSilverDepleted
        {
            get { return _todayZSilverDepleted; }
            set { _todayZSilverDepleted = value; }
        }

        public override string ToString()
        {
            // Doubled braces print literal braces. DateTimes use the current culture's format, and
            // a null GameWidgetUrl prints as empty. Example: ID 3 with 2 entries gives "{ID:3,
            // SupportedGameEntries.Count:2, StartTime:…}".
            return string.Format("{{ID:{0}, SupportedGameEntries.Count:{1}, StartTime:{2}, EndTime:{3}, DoubleStartTime:{4}, DoubleEndTime:{5}, GameWidgetUrl:{6}, TodayZSilverDepleted:{7}}}",
                _id.ToString(), _supportedGameEntries.Count.ToString(), _startTime.ToString(), _endTime.ToString(), _doubleStartTime.ToString(), _doubleEndTime.ToString(), _gameWidgetUrl, _todayZSilverDepleted);
        }
    }
}
