/*
 * Shows a one-off greeting window with an OK button and a watch-tutorial button, and runs the
 * matching callback after it closes. ShowGreeting blocks input through the windows pool, loads and
 * instantiates the greeting prefab under the main canvas, then stores both callbacks and hooks the
 * buttons. Either click unhooks its own handler, restores input, destroys the view and only then
 * calls its callback.
 */
using UnityEngine;

public class GreetingWindowController
{
    public delegate void OnBtnOkClickedCB();

    public delegate void OnBtnWatchClickedCB();

    OnBtnOkClickedCB _successCB;
    OnBtnWatchClickedCB _watchCB;
    Canvas _canvas;
    WindowsPool _windowsPool;

    /// <summary>
    /// Holds the greeting presenter created by the latest ShowGreeting; HideGreeting destroys its
    /// view, and the click handlers cast it back to reach the buttons.
    /// </summary>
    protected ViewPresenter _presenter;

    public GreetingWindowController(WindowsPool windowsPool)
    {
        _windowsPool = windowsPool;
        _canvas = CanvasFinder.GetMainCanvas();
    }

    public void ShowGreeting(string title, string message, OnBtnOkClickedCB succesCB, OnBtnWatchClickedCB watchCB)
    {
        ShowGreeting(title, message);
        _successCB = succesCB;
        _watchCB = watchCB;
        (_presenter as GreetingWindowPresenter).BtnOk.Command().Clicked += OnBtnOkClicked;
        (_presenter as GreetingWindowPresenter).BtnWatchTutor.Command().Clicked += OnBtnWatchClicked;
    }

    void ShowGreeting(string title, string message)
    {
        _windowsPool.SetInputEnabled(false);
        _presenter = CreateInfoWindow(_canvas, title, message);
        _presenter.Show();
    }

    protected void HideGreeting()
    {
        _windowsPool.SetInputEnabled(true);
        _presenter.DestroyView();
    }

    private GreetingWindowPresenter CreateInfoWindow(Canvas canvas, string title, string message)
    {
        const string RESOURCE_PATH = "UI/";
        const string RESOURCE_NAME = "GreetingWindow";

        Object o = LegacyResourceManager.LoadResourcesForObject(RESOURCE_NAME, RESOURCE_PATH, true);
        GameObject instance = Object.Instantiate(o, Vector3.zero, Quaternion.identity) as GameObject;
        // Passing false keeps the prefab's local layout relative to the canvas instead of
        // preserving its world position.
        instance.transform.SetParent(canvas.transform, false);
        GreetingWindowPresenter presenter = instance.GetComponent<GreetingWindowPresenter>();
        // Null or empty text is skipped, so the prefab's own title and message stay in place.
        if (title != null && title != string.Empty)
        {
            presenter.Title = title;
        }
        if (message != null && message != string.Empty)
        {
            presenter.Message = message;
        }
        return presenter;
    }

    private void OnBtnOkClicked(ViewPresenter presenter)
    {
        (_presenter as GreetingWindowPresenter).BtnOk.Command().Clicked -= OnBtnOkClicked;
        HideGreeting();
        if(_successCB != null)
        {
            _successCB();
        }
    }

    private void OnBtnWatchClicked(ViewPresenter presenter)
    {
        (_presenter as GreetingWindowPresenter).BtnWatchTutor.Command().Clicked -= OnBtnWatchClicked;
        HideGreeting();
        if (_watchCB != null)
        {
            _watchCB();
        }
    }
}
