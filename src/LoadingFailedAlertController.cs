using System;

/// <summary>
/// Asked when content fails to download: decline goes on without it, retry loads again.
/// </summary>
public class LoadingFailedAlertController : BaseAlertController
{
    public LoadingFailedAlertController(WindowsPool windowsPool)
        : base(windowsPool)
    {
    }

    public void ShowAlert(Action onDecline, Action onRetry)
    {
        Show("Loading failed", "Could not load the game content. Check your connection and try again.",
            "Cancel", onDecline, "Retry", onRetry, -1);
    }
}
