/// <summary>
/// A greeting alert that exposes an OK button and a watch-tutorial button.
/// </summary>
public class GreetingWindowPresenter : AlertPresenter
{
    #region UI components

    public UIButtonPresenter BtnOk;
    public UIButtonPresenter BtnWatchTutor;

    #endregion
}
