using System;
using UnityEngine;

/// <summary>
/// Counts game seconds on the Director's scheduler, once per frame, while running and not paused.
/// OnTimeChangedEvent passes the elapsed time.
/// </summary>
public class GameTimer : ITimerToken
{
    private float _duration;
    private float _currentTime;
    private bool _isRunning;
    private bool _isPaused;
    private uint _updateKey;

    public event Action<float> OnTimeChangedEvent;
    public event Action OnTimerEndedEvent;
    public event Action OnTimerStoppedEvent;

    public bool IsRunning
    {
        get { return _isRunning; }
    }

    public bool isRunning
    {
        get { return _isRunning; }
    }

    public bool isPaused
    {
        get { return _isPaused; }
    }

    public float CurrentTime
    {
        get { return _currentTime; }
    }

    public float RemainingTime
    {
        get { return Mathf.Max(0f, _duration - _currentTime); }
    }

    public float Progress
    {
        get { return _duration > 0f ? Mathf.Clamp01(_currentTime / _duration) : 1f; }
    }

    /// <summary>
    /// Time left from start plus the given seconds, measured on the wall clock; negative once
    /// passed.
    /// </summary>
    public static TimeSpan GetRemainingTime(DateTime startTime, float seconds)
    {
        return startTime.AddSeconds(seconds) - DateTime.Now;
    }

    public void Start(TimeSpan duration)
    {
        Start((float)duration.TotalSeconds);
    }

    public void Start(float duration)
    {
        Start(duration, 0f);
    }

    /// <summary>
    /// Restarts the count with hasPassed seconds already gone; a timer with nothing left ends on
    /// the next frame.
    /// </summary>
    public void Start(float duration, float hasPassed)
    {
        Unschedule();
        _duration = duration;
        _currentTime = Mathf.Clamp(hasPassed, 0f, Mathf.Max(duration, 0f));
        _isPaused = false;
        _isRunning = true;
        _updateKey = MonoSingleton<Director>.Instance.Scheduler.ScheduleUpdate(Tick, 0f);
    }

    public void Stop()
    {
        if (!_isRunning)
        {
            return;
        }

        Unschedule();
        _isRunning = false;
        _isPaused = false;
        if (OnTimerStoppedEvent != null)
        {
            OnTimerStoppedEvent();
        }
    }

    /// <summary>
    /// Silently stops the count and returns it to zero.
    /// </summary>
    public void Reset()
    {
        Unschedule();
        _isRunning = false;
        _isPaused = false;
        _currentTime = 0f;
    }

    public void Pause()
    {
        if (_isRunning)
        {
            _isPaused = true;
        }
    }

    public void Resume()
    {
        _isPaused = false;
    }

    /// <summary>
    /// Brings the count to its end at once and raises the end event.
    /// </summary>
    public void Finish()
    {
        if (!_isRunning)
        {
            return;
        }

        _currentTime = _duration;
        End();
    }

    private void Tick()
    {
        if (!_isRunning || _isPaused)
        {
            return;
        }

        _currentTime = Mathf.Min(_currentTime + Time.deltaTime, _duration);
        if (OnTimeChangedEvent != null)
        {
            OnTimeChangedEvent(_currentTime);
        }

        if (_currentTime >= _duration)
        {
            End();
        }
    }

    private void End()
    {
        Unschedule();
        _isRunning = false;
        _isPaused = false;
        if (OnTimerEndedEvent != null)
        {
            OnTimerEndedEvent();
        }
    }

    private void Unschedule()
    {
        if (_updateKey > 0 && MonoSingleton<Director>.Exists)
        {
            MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_updateKey);
        }
        _updateKey = 0;
    }
}
