/// <summary>
/// Creates the loading window on Init, hides and initializes its presenter, and exposes it through
/// Presenter. If the view cannot be created, Init logs a warning and returns, leaving Presenter
/// null.
/// </summary>
public class LoadingWindowController : BaseWindowController
{
    private LoadingWindowPresenter _loadingWindowPresenter;

    public LoadingWindowController (WindowsPriority priority):base(priority)
    {
    }

    public LoadingWindowPresenter Presenter {
        get { return _loadingWindowPresenter; }
    }

    public override void Init ()
    {
        _type = WindowType.LoadingWindow;
        _presenter = CreateWindowView (_canvas, Type);
        if (null == _presenter) {
            UnityEngine.Debug.LogWarning ("LoadingWindowController._presenter == null");
            return;
        }
        _presenter.Hide ();

        _loadingWindowPresenter = _presenter as LoadingWindowPresenter;
        _loadingWindowPresenter.Init ();
    }
}
