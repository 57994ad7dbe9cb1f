using System;

/// <summary>
/// The game's confirmation and message dialog.
/// </summary>
public class AlertWindowController : BaseAlertController
{
    public AlertWindowController()
        : this(MonoSingleton<WindowsPool>.Instance)
    {
    }

    public AlertWindowController(WindowsPool windowsPool)
        : base(windowsPool)
    {
    }

    /// <summary>
    /// Each action runs when its button is clicked, in the button order of the type.
    /// </summary>
    public void ShowAlert(string title, string content, Action onButton1Clicked = null, Action onButton2Clicked = null,
        AlertType type = AlertType.BtnOk, int siblingIndex = -1)
    {
        string button1Label;
        string button2Label;
        GetButtonLabels(type, out button1Label, out button2Label);
        Show(title, content, button1Label, onButton1Clicked, button2Label, onButton2Clicked, siblingIndex);
    }

    public void ShowAlert(string title, string content, Action onButton1Clicked, int siblingIndex)
    {
        ShowAlert(title, content, onButton1Clicked, null, AlertType.BtnOk, siblingIndex);
    }
}
