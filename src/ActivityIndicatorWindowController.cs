/// <summary>
/// Drives the activity-indicator window: the constructor binds the window's view under the main
/// canvas at the given priority and hides it, and ShowIndicator and HideIndicator forward to that
/// view's presenter without changing the window's own show state.
/// </summary>
public class ActivityIndicatorWindowController : BaseWindowController 
{
    private ActivityIndicatorWindowPresenter _activityIndicatorWindowPresenter;

    public ActivityIndicatorWindowController(WindowsPriority priority)
        : base(priority)
    {
        // The type has to be set before CreateWindowView, which looks up the canvas child named
        // after it.
        _type = WindowType.ActivityIndicatorWindow;

        _presenter = CreateWindowView(_canvas, _type);
        _presenter.Hide();
        _activityIndicatorWindowPresenter = _presenter as ActivityIndicatorWindowPresenter;
    }

    public void ShowIndicator()
    {
        _activityIndicatorWindowPresenter.ShowIndicator();
    }

    public void HideIndicator()
    {
        _activityIndicatorWindowPresenter.HideIndicator();
    }
}
