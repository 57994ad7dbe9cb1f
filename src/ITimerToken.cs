/*
 * A running timer: reports time changes and its end, and exposes its paused flag, current and
 * remaining time, and progress.
 */
using System;

public interface ITimerToken
{
    event Action<float> OnTimeChangedEvent;

    event Action OnTimerEndedEvent;

    bool isPaused { get; }

    float CurrentTime { get; }

    float RemainingTime { get; }

    float Progress { get; }
}
