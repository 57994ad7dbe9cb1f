/*
 * Loading window with a progress bar. Showing progress makes the bar visible with a value and
 * label, and hiding the window hides the bar too.
 */
using UnityEngine;

public class LoadingWindowPresenter : UIDataViewPresenter
{
	[SerializeField] UIProgressBarPresenter _loadingProgressBar;

	public void ShowProgress(float progress, string text)
	{
		// The bar is shown on every call, so callers only need to push updates.
		_loadingProgressBar.Show ();

		_loadingProgressBar.SetProgress (progress);
		_loadingProgressBar.SetValueProgress (text);
	}

	public void HideProgress()
	{
		_loadingProgressBar.Hide ();
	}

    public override void Hide()
    {
        base.Hide();
        HideProgress();
    }
}
