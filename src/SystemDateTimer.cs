using System;
using UnityEngine;

/// <summary>
/// Counts a duration in game time (Time.time, so it follows the time scale), raising
/// OnTimeChanged on every Director update while running and OnTimerEnded once the duration is
/// reached. CurrentDateTime is the clock that dates saved states, for time passed while closed.
/// </summary>
public class SystemDateTimer
{
    private float _duration;
    private float _elapsedBefore;
    private float _resumeTime;
    private uint _scheduleId;

    public event Action<float> OnTimeChanged;
    public event Action OnTimerEnded;

    public static DateTime CurrentDateTime
    {
        get { return DateTime.Now; }
    }

    public bool IsRunning { get; private set; }

    public bool IsPaused { get; private set; }

    public float ElapsedSeconds
    {
        get { return IsRunning && !IsPaused ? _elapsedBefore + Time.time - _resumeTime : _elapsedBefore; }
    }

    public float RemainingTimeSeconds
    {
        get { return Mathf.Max(0f, _duration - ElapsedSeconds); }
    }

    /// <summary>
    /// From 0 to 1; a zero duration counts as done.
    /// </summary>
    public float Progress
    {
        get { return _duration <= 0f ? 1f : Mathf.Clamp01(ElapsedSeconds / _duration); }
    }

    /// <summary>
    /// Runs for time seconds, initialTime of which count as already passed.
    /// </summary>
    public void Start(float time, float initialTime = 0f)
    {
        Unschedule();
        _duration = time;
        _elapsedBefore = Mathf.Clamp(initialTime, 0f, Mathf.Max(0f, time));
        _resumeTime = Time.time;
        IsRunning = true;
        IsPaused = false;
        Schedule();
    }

    public void Stop()
    {
        _elapsedBefore = ElapsedSeconds;
        Unschedule();
        IsRunning = false;
        IsPaused = false;
    }

    public void Pause()
    {
        if (!IsRunning || IsPaused)
        {
            return;
        }
        _elapsedBefore = ElapsedSeconds;
        IsPaused = true;
        Unschedule();
    }

    public void Resume()
    {
        if (!IsPaused)
        {
            return;
        }
        _resumeTime = Time.time;
        IsPaused = false;
        Schedule();
    }

    private void Schedule()
    {
        _scheduleId = Director.Instance.Scheduler.ScheduleUpdate(OnUpdate, 0f);
    }

    private void Unschedule()
    {
        if (_scheduleId != 0 && Director.Exists)
        {
            Director.Instance.Scheduler.UnSchedule(_scheduleId);
        }
        _scheduleId = 0;
    }

    private void OnUpdate()
    {
        if (OnTimeChanged != null)
        {
            OnTimeChanged(ElapsedSeconds);
        }
        // A handler may have stopped or restarted the timer.
        if (IsRunning && !IsPaused && ElapsedSeconds >= _duration)
        {
            Stop();
            if (OnTimerEnded != null)
            {
                OnTimerEnded();
            }
        }
    }
}
