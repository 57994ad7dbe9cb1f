/*
 * Wraps the sale process window already under the main canvas. The constructor finds it, moves it
 * to a fixed sibling position, hooks its trade button, hides it and resets progress. Update pushes
 * progress unless IsInPause is set. Show and Hide act only when the visibility differs, and trade
 * clicks are re-raised as OnTradeButtonClick.
 */
using System;
using UnityEngine;

public class WaitForManualProgressBarController
{
    private SaleProcessWindowPresenter _saleProcessWindowPresenter;

    private Canvas _canvas;

    public WaitForManualProgressBarController()
    {
        _canvas = CanvasFinder.GetMainCanvas();
        // Without a main canvas, construction stops early and the presenter stays null.
        if (_canvas == null)
        {
            return;
        }

        _saleProcessWindowPresenter = GetPresenter(_canvas);

        _saleProcessWindowPresenter.TradeButton.Command().Clicked -= TradeButton_Click;
        _saleProcessWindowPresenter.TradeButton.Command().Clicked += TradeButton_Click;

        Hide();
        Update(0f);
    }

    public event Action OnTradeButtonClick;

    public bool IsInPause { get; set; }

    public void Update(float progress)
    {
        if (!IsInPause)
        {
            _saleProcessWindowPresenter.UpdateProgress(progress);
        }
    }

    public void Show ()
    {
        if (!_saleProcessWindowPresenter.IsActive)
        {
            _saleProcessWindowPresenter.Show();
        }
    }

    public void Hide()
    {
        if (_saleProcessWindowPresenter.IsActive)
        {
            _saleProcessWindowPresenter.Hide();
        }
    }

    public void Reset()
    {
        // Unlike Update, this ignores IsInPause.
        _saleProcessWindowPresenter.UpdateProgress(0f);
    }

    private SaleProcessWindowPresenter GetPresenter (Canvas canvas)
    {
        var go = canvas.transform.FindChild ("SaleProcessWindow").gameObject;
        go.transform.SetParent (canvas.transform, false);
        var presenter = go.GetComponent<SaleProcessWindowPresenter>();
        // Sibling index 3 fixes its draw order among the canvas children, and later siblings
        // render over it.
        go.transform.SetSiblingIndex (3);

        return presenter;
    }

    private void TradeButton_Click (ViewPresenter button)
    {
        if (OnTradeButtonClick != null)
        {
            OnTradeButtonClick();
        }
    }

}
