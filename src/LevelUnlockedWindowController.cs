/// <summary>
/// Reuses one static instance: Create builds a new high-priority controller only when none exists
/// or its presenter is missing, and otherwise returns the existing one. The constructor creates,
/// hides and initializes the window view at once. Show sets the unlocked level and displays the
/// window, or logs an error instead when the presenter cast yielded nothing.
/// </summary>
public class LevelUnlockedWindowController : BaseWindowController
{
    private static LevelUnlockedWindowController _controller = null;
    private LevelUnlockedWindowPresenter _windowPresenter;

    public LevelUnlockedWindowPresenter WindowPresenter {
        get { return _windowPresenter; }
    }

    public static LevelUnlockedWindowController Create ()
    {
        if (_controller == null || _controller.WindowPresenter == null) {
            _controller = new LevelUnlockedWindowController (null, WindowsPriority.HighPriority);
        }

        return _controller;
    }

    public void Show (int unlockedLevel)
    {
        if (_windowPresenter) {
            _windowPresenter.SetLevel (unlockedLevel);
            _windowPresenter.Show ();
        } else {
            Logger.Error.Log (this, "Can't show because _windowPresenter == null");
        }
    }

    public LevelUnlockedWindowController (UIData data, WindowsPriority priority) : base (priority)
    {
        Init (data);
    }
    
    private void Init (UIData data)
    {
        _type = WindowType.LevelUnlockedWindow;
        _presenter = CreateWindowView (_canvas, Type);
        _presenter.Hide ();

        _windowPresenter = _presenter as LevelUnlockedWindowPresenter;
        _windowPresenter.Init ();
    }
}
