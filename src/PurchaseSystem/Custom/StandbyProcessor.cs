/*
 * Shows a blocking activity indicator while a store call is pending and arms a timeout.
 * StopProcessing cancels both. If the timeout expires first, it shows an alert, cancels both
 * itself and raises OnStandbyExpired so the caller can abandon the wait.
 */
using System;
using Core;
using PurchaseSystem;

namespace PurchaseSystem.Custom
{
  public class StandbyProcessor
  {
    private ActivityIndicatorWindowController _activityIndicatorController;
    private TimeoutController _timeoutController;

    public StandbyProcessor()
    {
    }

    public event Action OnStandbyExpired;

    public void StartProcessing()
    {
      SetupTimeout();
      ShowActivityIndicator();
    }

    public void StopProcessing()
    {
      DiscardTimeout();
      HideActivityIndicator();
    }

    private void TimeOutCallback()
    {
      _timeoutController.ShowTimeoutAlert();

      DiscardTimeout();
      HideActivityIndicator();

      if (OnStandbyExpired != null)
        OnStandbyExpired();
    }

    private void SetupTimeout()
    {
      // Discarding first keeps at most one armed timer when StartProcessing is called again before
      // StopProcessing.
      DiscardTimeout();

      _timeoutController = new TimeoutController(GameConstants.InAppPurchase.CallbackTimeout, TimeOutCallback);
      _timeoutController.SetTimeout();
    }

    private void DiscardTimeout()
    {
      if (_timeoutController != null)
        _timeoutController.DiscardTimeout();
    }

    private void ShowActivityIndicator()
    {
      // Reuses the pooled indicator window controller when one exists; otherwise it creates a
      // high-priority one.
      _activityIndicatorController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ActivityIndicatorWindow) as ActivityIndicatorWindowController;

      if (_activityIndicatorController == null)
        _activityIndicatorController = new ActivityIndicatorWindowController(WindowsPriority.HighPriority);

      MonoSingleton<WindowsPool>.Instance.ShowWindow(_activityIndicatorController);
      _activityIndicatorController.ShowIndicator();
    }

    private void HideActivityIndicator()
    {
      // Guards against StopProcessing being called before StartProcessing.
      if (_activityIndicatorController == null)
        return;

      _activityIndicatorController.HideIndicator();
      MonoSingleton<WindowsPool>.Instance.HideWindow(_activityIndicatorController);
    }
  }
}
