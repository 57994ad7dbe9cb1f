/*
 * Wraps the tutorial menu under the main canvas: Create finds its presenter and hides it, Setup
 * stores the skip callbacks for the parameterless Show, and the two-argument Show stores them and
 * shows in one step.
 */
using System;
using UnityEngine;

public class TutorialMenuController
{
    private Canvas _canvas;
    private Action _skipCallback;
    private Action _skipAllCallback;
    private TutorialMenuPresenter _presenter;

    private TutorialMenuController() {}

    private void Init() 
    {
        _canvas = CanvasFinder.GetMainCanvas();
        // The true argument also searches inactive objects, so a disabled menu is still found.
        _presenter = _canvas.GetComponentInChildren<TutorialMenuPresenter>(true);
        _presenter.Hide();
    }

    public void Setup(Action skipCallback, Action skipAllCallback = null)
    {
        _skipCallback = skipCallback;
        _skipAllCallback = skipAllCallback;
    }

    public void Show(Action skipCallback, Action skipAllCallback = null)
    {
        Setup(skipCallback, skipAllCallback);
        _presenter.Show(skipCallback, skipAllCallback);
    }

    public void Show()
    {
        _presenter.Show(_skipCallback, _skipAllCallback);
    }

    public void Hide()
    {
        _presenter.Hide();
    }

    public static TutorialMenuController Create()
    {
        var c = new TutorialMenuController();
        c.Init();
        return c;
    }
}
