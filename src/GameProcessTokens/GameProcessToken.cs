using System;

namespace GameProcessTokens
{
    /// <summary>
    /// A timed process. Begin or Restore asks BeginProcess first, then runs a timer that is handed
    /// to CreateTimer listeners. When the time is up, on DeliverInstantly or on RequestCancellation
    /// the timer is withdrawn (CreateTimer with null) and OnFinished runs once.
    /// </summary>
    public abstract class GameProcessToken
    {
        private readonly BoolProperty _isPaused;
        private GameTimer _timer;
        private bool _begun;

        public event Action<ITimerToken> CreateTimer;

        protected GameProcessToken(bool isPaused)
        {
            _isPaused = new BoolProperty(isPaused);
        }

        public IReadOnlyProperty<bool> IsPaused
        {
            get { return _isPaused; }
        }

        public ITimerToken Timer
        {
            get { return _timer; }
        }

        public bool HasFinished { get; private set; }

        public bool Cancelled { get; private set; }

        public TimeSpan TotalDuration { get; private set; }

        public DateTime FinishTime
        {
            get { return DateTime.Now.AddSeconds(_timer == null ? 0f : _timer.RemainingTime); }
        }

        /// <summary>
        /// False when already begun or when BeginProcess refuses.
        /// </summary>
        public bool Begin(TimeSpan duration)
        {
            return Start(duration, 0f);
        }

        /// <summary>
        /// A paused process resumes with leftTime; a running one counts on from startTime, so time
        /// spent away counts, and one already due finishes on the next frame.
        /// </summary>
        protected bool Restore(DateTime startTime, TimeSpan duration, float leftTime, bool isPause)
        {
            var left = isPause ? leftTime : (float)(startTime + duration - DateTime.Now).TotalSeconds;
            if (!Start(duration, (float)duration.TotalSeconds - left))
            {
                return false;
            }

            if (isPause)
            {
                Pause();
            }
            return true;
        }

        public void Pause()
        {
            if (HasFinished)
            {
                return;
            }

            if (_timer != null)
            {
                _timer.Pause();
            }
            _isPaused.Set(true);
        }

        public void Resume()
        {
            if (HasFinished)
            {
                return;
            }

            if (_timer != null)
            {
                _timer.Resume();
            }
            _isPaused.Set(false);
        }

        public void DeliverInstantly()
        {
            if (_timer != null && !HasFinished)
            {
                _timer.Finish();
            }
        }

        public void RequestCancellation()
        {
            if (HasFinished)
            {
                return;
            }

            Cancelled = true;
            if (_timer != null)
            {
                _timer.Reset();
            }
            Finish();
        }

        protected virtual bool BeginProcess()
        {
            return true;
        }

        protected abstract void OnFinished();

        private bool Start(TimeSpan duration, float hasPassed)
        {
            if (_begun || HasFinished || !BeginProcess())
            {
                return false;
            }

            _begun = true;
            TotalDuration = duration;
            _timer = new GameTimer();
            _timer.OnTimerEndedEvent += Finish;
            _timer.Start((float)duration.TotalSeconds, hasPassed);
            if (_isPaused.Value)
            {
                _timer.Pause();
            }

            RaiseCreateTimer(_timer);
            return true;
        }

        private void Finish()
        {
            if (HasFinished)
            {
                return;
            }

            HasFinished = true;
            if (_timer != null)
            {
                _timer.OnTimerEndedEvent -= Finish;
            }

            RaiseCreateTimer(null);
            OnFinished();
        }

        private void RaiseCreateTimer(ITimerToken timer)
        {
            if (CreateTimer != null)
            {
                CreateTimer(timer);
            }
        }
    }
}
