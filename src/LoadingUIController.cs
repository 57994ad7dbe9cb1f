/*
 * Shows and hides the loading window through WindowsPool, reusing a pooled LoadingWindowController
 * or creating and initializing a new one. Showing also hides all other windows except the debug
 * info window. ShowProgress and HideProgress use the controller kept by ShowLoadingWindow, and
 * HideLoadingWindow clears it.
 */
using UnityEngine;

public class LoadingUIController
{
    private LoadingWindowController _loadingController;

    public void ShowLoadingWindow()
    {
        _loadingController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.LoadingWindow) as LoadingWindowController;
        if (_loadingController == null)
        {
             _loadingController = new LoadingWindowController (WindowsPriority.MiddlePriority);
            _loadingController.Init();
        }
        MonoSingleton<WindowsPool>.Instance.ShowWindow(_loadingController);
        // Runs after ShowWindow so the loading window is the current one and stays visible.
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
    }

    public void HideLoadingWindow()
    {
        _loadingController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.LoadingWindow) as LoadingWindowController;
        if (_loadingController != null)
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(_loadingController);
        }
        _loadingController = null;
    }

    public void ShowProgress (float progress, string text)
    {
        _loadingController.Presenter.ShowProgress(progress, text);
    }

    public void HideProgress ()
    {
        _loadingController.Presenter.HideProgress();
    }
}
