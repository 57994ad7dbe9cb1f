/*
 * Tutorial menu view with skip-block and skip-all buttons. Show stores the callbacks and displays
 * only the buttons whose callback is non-null, while Hide clears both callbacks and hides them.
 * Clicks are wired in Awake and unwired in OnDestroy, and each click runs the stored callback if
 * there is one, so a click without a callback does nothing.
 */
using UnityEngine;
using System;

public class TutorialMenuPresenter : ViewPresenter
{
    [SerializeField]
    private UILabelPresenter _descriptionLable;
    [SerializeField]
    private UIButtonPresenter _skipBlockButton;
    [SerializeField]
    private UIButtonPresenter _skipAllButton;

    private Action _skipBlockCallback;
    private Action _skipAllCallback;

    public void Show(Action skipBlockCallback, Action skipAllCallback)
    {
        // The base Show runs first; then the callbacks are stored and UpdateState shows or hides
        // each button to match.
        Show();
        _skipBlockCallback = skipBlockCallback;
        _skipAllCallback = skipAllCallback;

        UpdateState();
    }

    public override void Hide()
    {
        // The callbacks are cleared before UpdateState, so both buttons end up hidden and old
        // callbacks can't fire later.
        _skipBlockCallback = null;
        _skipAllCallback = null;

        UpdateState();
        base.Hide();
    }

    #region Button callbacks

    private void SkipBlockButton_Handler(ViewPresenter button) 
    {
        if (_skipBlockCallback != null)
        {
            _skipBlockCallback();
        }
    }

    private void SkipAllButton_Handler(ViewPresenter button)
    {
        if (_skipAllCallback != null)
        {
            _skipAllCallback();
        }
    }

    #endregion
    

    private void UpdateState()
    {
        if (_skipBlockCallback != null)
        {
            _skipBlockButton.Show();
        }
        else
        {
            _skipBlockButton.Hide();
        }

        if (_skipAllCallback != null)
        {
            _skipAllButton.Show();
        }
        else
        {
            _skipAllButton.Hide();
        }
    }

    private void Awake()
    {
        _skipBlockButton.Command().Clicked += SkipBlockButton_Handler;
        _skipAllButton.Command().Clicked += SkipAllButton_Handler;
    }

    private void OnDestroy()
    {
        // Unity's == reports destroyed objects as null, so these checks skip buttons already torn
        // down.
        if (_skipBlockButton != null)
        {
            _skipBlockButton.Command().Clicked -= SkipBlockButton_Handler;
        }

        if (_skipAllButton != null)
        {
            _skipAllButton.Command().Clicked -= SkipAllButton_Handler;
        }       
    }
}
