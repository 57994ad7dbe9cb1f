/// <summary>
/// Creates a hidden debug window; UpdateData fetches the fps, triangle and vertex counters from
/// UIData by key and passes each to the presenter, where a value of another type arrives as null.
/// </summary>
public class DebugInfoWindowController : BaseWindowController
{
    private DebugInfoWindowPresenter _debugPresenter;

    public DebugInfoWindowController(UIData data, WindowsPriority priority) : base(priority)
    {
        _type = WindowType.DebugInfoWindow;
        _presenter = CreateWindowView(_canvas, _type);
        _presenter.Hide();
        _debugPresenter = _presenter as DebugInfoWindowPresenter;
    }

    public void UpdateData(UIData data)
    {
        _debugPresenter.SetFpsCounter(data.GetDataForKey("fpsCounter") as FloatProperty);
        _debugPresenter.SetTrisCounter(data.GetDataForKey("trisCounter") as IntProperty);
        _debugPresenter.SetVertsCounter(data.GetDataForKey("vertsCounter") as IntProperty);
    }
}
