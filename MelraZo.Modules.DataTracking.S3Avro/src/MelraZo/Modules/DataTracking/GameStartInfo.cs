/*
 * Carries the details of one game start: name, start time, an optional trigger source and the
 * IsStartFromCortex flag, all readable and writable after construction.
 */
using MelraZo.Interfaces.Games.Events;
using System;

namespace MelraZo.Modules.DataTracking
{
    class GameStartInfo
    {
        public GameStartInfo(string gameName, DateTime startTime, TriggerSources triggerSource, bool isStartFromCortex)
        {
            _gameName = gameName;
            _startTime = startTime;
            _triggerSource = triggerSource;
            _isStartFromCortex = isStartFromCortex;
        }

        /// <summary>
        /// Use when no trigger source is known; TriggerSource then stays null, which callers must
        /// check before reading its value.
        /// </summary>
        public GameStartInfo(string gameName, DateTime startTime, bool isStartFromCortex)
        {
            _gameName = gameName;
            _startTime = startTime;
            _triggerSource = null;
            _isStartFromCortex = isStartFromCortex;
        }

        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Nullable so the three-argument constructor can record the absence of a source instead of
        /// picking an arbitrary enum member.
        /// </summary>
        public TriggerSources? TriggerSource
        {
            get { return _triggerSource; }
            set { _triggerSource = value; }
        }

        public bool IsStartFromCortex
        {
            get { return _isStartFromCortex; }
            set { _isStartFromCortex = value; }
        }

        private string _gameName;
        private DateTime _startTime;
        private TriggerSources? _triggerSource;
        private bool _isStartFromCortex;
    }
}
