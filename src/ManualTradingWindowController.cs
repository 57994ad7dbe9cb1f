/// <summary>
/// Creates the manual trading window view on Init without hiding or initializing it. The cast
/// presenter is exposed through Presenter, which is null before Init.
/// </summary>
public class ManualTradingWindowController : BaseWindowController
{
    private ManualTradingWindowPresenter _manualTradingWindowPresenter;

    public ManualTradingWindowController (WindowsPriority priority) : base (priority)
    {
    }

    public override void Init ()
    {
        _type = WindowType.ManualTradingWindow;
		_presenter = CreateWindowView(_canvas, Type);

		_manualTradingWindowPresenter = _presenter as ManualTradingWindowPresenter;
	}

	public ManualTradingWindowPresenter Presenter {
		get { return _manualTradingWindowPresenter; }
	}
}
