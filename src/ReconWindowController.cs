/// <summary>
/// Builds the recon window view hidden, then lets callers load a human's controller into its
/// presenter, compare humans, and play a click sound.
/// </summary>
public class ReconWindowController : BaseWindowController
{
	private ReconWindowPresenter _reconPresenter;

	public ReconWindowController(WindowsPriority priority) : base(priority)
	{
	}

	public override void Init()
	{
		_type = WindowType.ReconWindow;
		_presenter = CreateWindowView(_canvas, _type);
		_presenter.Hide();
		_reconPresenter = _presenter as ReconWindowPresenter;
		_reconPresenter.Init();
	}

	public void SelectHuman(HumanPresenter human)
	{
		// Only the click sound depends on this check; the presenter is not touched.
		if ((human))
		{
			ViewController.Instance.AudioManager.SoundChannel.Play("Click");
		}
	}

	public void InitHuman(HumanPresenter human)
	{
		// The presenter gets the human's Controller, the same kind of object that IsHumanEqual
		// compares.
		_reconPresenter.Init(human.Controller);
	}

	public bool IsHumanEqual(IHuman human)
	{
		return _reconPresenter.IsHumanEqual(human);
	}
}
