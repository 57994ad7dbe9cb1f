using System;

/// <summary>
/// Calls back once when a store answer has not come within the given seconds. SetTimeout starts
/// the wait, DiscardTimeout cancels it.
/// </summary>
public class TimeoutController
{
    private readonly float _timeout;
    private readonly Action _callback;
    private uint _handler;
    private bool _waiting;

    public TimeoutController(float timeout, Action callback)
    {
        _timeout = timeout;
        _callback = callback;
    }

    public void SetTimeout()
    {
        DiscardTimeout();
        _waiting = true;
        _handler = MonoSingleton<Director>.Instance.Scheduler.Schedule(OnTimeout, _timeout);
    }

    public void DiscardTimeout()
    {
        if (!_waiting)
            return;

        _waiting = false;
        MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_handler);
    }

    public void ShowTimeoutAlert()
    {
        new AlertWindowController(MonoSingleton<WindowsPool>.Instance).ShowAlert("Error", "The store did not answer in time. Please try again later.");
    }

    private void OnTimeout()
    {
        _waiting = false;
        if (_callback != null)
            _callback();
    }
}
