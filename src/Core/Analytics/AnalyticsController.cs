/*
 * Forwards each event to every tracker in its list and adds play time to the analytics state. Time
 * counts from the moment that Start or Resume stamps; Pause and GetState add the elapsed span to
 * TimeInGame, and Pause stops counting until Resume. DeInit adds the last span and drops the
 * state, after which Resume does nothing.
 */
using System;
using System.Collections.Generic;

namespace Core.Analytics
{
    /// <summary>
    /// Sends events to the analytics trackers and keeps the analytics state of the running game.
    /// Time in game counts from Start while the game is not paused.
    /// </summary>
    public class AnalyticsController
    {
        private readonly List<IAnalyticTracker> _trackers = new List<IAnalyticTracker> { new FlurryAnalyticTracker() };

        private AnalyticsState _state;
        /// <summary>
        /// Null while not counting, so CountTimeInGame then adds nothing.
        /// </summary>
        private DateTime? _countingSince;

        public AnalyticsController()
        {
            foreach (var tracker in _trackers)
            {
                tracker.Init();
            }
        }

        public void Init(AnalyticsState state)
        {
            _state = state ?? new AnalyticsState();
        }

        public void Start()
        {
            _countingSince = DateTime.Now;
        }

        public void Pause()
        {
            CountTimeInGame();
            _countingSince = null;
        }

        public void Resume()
        {
            if (_state != null)
            {
                _countingSince = DateTime.Now;
            }
        }

        public void DeInit()
        {
            Pause();
            _state = null;
        }

        public AnalyticsState GetState()
        {
            CountTimeInGame();
            return _state;
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            foreach (var tracker in _trackers)
            {
                tracker.LogEvent(eventName, parameters);
            }
        }

        private void CountTimeInGame()
        {
            if (_state == null || _countingSince == null)
            {
                return;
            }

            var now = DateTime.Now;
            _state.TimeInGame += now - _countingSince.Value;
            // Moving the stamp to now keeps repeated calls from adding the same span twice; e.g.
            // with the stamp at second 0, calls at seconds 300 and 420 add 300 and then 120
            // seconds.
            _countingSince = now;
        }
    }
}
