/*
 * Builds and drives a single dialog with one or two buttons. Show replaces any open dialog with a
 * fresh instance of the prefab, fills its texts and button labels, orders it among the canvas
 * children and disables window-pool input. Hide unhooks the dialog, destroys it and re-enables
 * input. The button actions are stored on the controller rather than the view, and each click
 * handler reads its action before calling Hide. GetButtonLabels maps each AlertType to its pair of
 * labels; a null second label means a single button.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A modal dialog built from the "UI/AlertWindow" prefab on the main canvas. Window input is off
/// while it is open; a click closes it first, then runs that button's action.
/// </summary>
public abstract class BaseAlertController
{
    /// <summary>
    /// The buttons in their order: the first takes the first action, the second the second.
    /// </summary>
    public enum AlertType
    {
        BtnOk,
        BtnYesNo,
        BtnNoYesRed,
        BtnDelNo,
        BtnSureNo,
        BtnNoSure
    }

    private const string kResourcePath = "UI/";
    private const string kResourceName = "AlertWindow";

    private readonly WindowsPool _windowsPool;
    private AlertWindowPresenter _presenter;
    private Action _onButton1Clicked;
    private Action _onButton2Clicked;

    protected BaseAlertController(WindowsPool windowsPool)
    {
        _windowsPool = windowsPool;
    }

    /// <summary>
    /// A negative sibling index puts the dialog above everything else on the canvas.
    /// </summary>
    protected void Show(string title, string content, string button1Label, Action onButton1Clicked,
        string button2Label, Action onButton2Clicked, int siblingIndex)
    {
        // Closing any open dialog first keeps only one view and one set of handlers alive, and
        // restores input before it is disabled again below.
        Hide();

        _onButton1Clicked = onButton1Clicked;
        _onButton2Clicked = onButton2Clicked;

        _presenter = CreateView();
        _presenter.Title = title;
        _presenter.Message = content;
        _presenter.SetButtons(button1Label, button2Label);
        _presenter.Button1Clicked += OnButton1Clicked;
        _presenter.Button2Clicked += OnButton2Clicked;

        // Example: -1, the default from ShowAlert, moves the dialog to the end of the canvas's
        // children so it draws on top; 0 would put it first, behind its siblings.
        if (siblingIndex < 0)
        {
            _presenter.transform.SetAsLastSibling();
        }
        else
        {
            _presenter.transform.SetSiblingIndex(siblingIndex);
        }

        _windowsPool.SetInputEnabled(false);
        _presenter.Show();
    }

    protected void Hide()
    {
        // Hide with no dialog open does nothing, so a stray call does not re-enable input.
        if (_presenter == null)
        {
            return;
        }

        _presenter.Button1Clicked -= OnButton1Clicked;
        _presenter.Button2Clicked -= OnButton2Clicked;
        _presenter.Hide();
        _presenter.DestroyView();
        _presenter = null;
        _windowsPool.SetInputEnabled(true);
    }

    protected static void GetButtonLabels(AlertType type, out string button1Label, out string button2Label)
    {
        switch (type)
        {
            case AlertType.BtnYesNo:
                button1Label = "Yes";
                button2Label = "No";
                break;
            case AlertType.BtnNoYesRed:
                button1Label = "No";
                button2Label = "Yes";
                break;
            case AlertType.BtnDelNo:
                button1Label = "No";
                button2Label = "Delete";
                break;
            case AlertType.BtnSureNo:
                button1Label = "Sure";
                button2Label = "No";
                break;
            case AlertType.BtnNoSure:
                button1Label = "No";
                button2Label = "Sure";
                break;
            // BtnOk and any value not listed give a lone OK button, because the null second label
            // hides the second button.
            default:
                button1Label = "OK";
                button2Label = null;
                break;
        }
    }

    private void OnButton1Clicked()
    {
        // The action is read before Hide clears the view. The dialog is closed and input
        // re-enabled before the action runs, so an action that shows a new alert is not undone.
        var action = _onButton1Clicked;
        Hide();
        if (action != null)
        {
            action();
        }
    }

    private void OnButton2Clicked()
    {
        var action = _onButton2Clicked;
        Hide();
        if (action != null)
        {
            action();
        }
    }

    private static AlertWindowPresenter CreateView()
    {
        var prefab = LegacyResourceManager.LoadResourcesForObject(kResourceName, kResourcePath, true);
        var instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        var canvas = CanvasFinder.GetMainCanvas();
        if (canvas != null)
        {
            instance.transform.SetParent(canvas.transform, false);
        }

        var presenter = instance.GetComponent<AlertWindowPresenter>();
        if (presenter == null)
        {
            presenter = instance.AddComponent<AlertWindowPresenter>();
        }
        return presenter;
    }
}
