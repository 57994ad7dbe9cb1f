/// <summary>
/// Builds the recon selection window view hidden, and initialises its presenter only later, when
/// InitHuman supplies a human.
/// </summary>
public class ReconSelectionWindowController : BaseWindowController
{
	private ReconSelectionWindowPresenter _reconSelectionPresenter;

	public ReconSelectionWindowController(WindowsPriority priority) : base(priority)
	{
	}

	public override void Init()
	{
		_type = WindowType.ReconSelectionWindow;
		_presenter = CreateWindowView(_canvas, _type);
		_presenter.Hide();

		_reconSelectionPresenter = _presenter as ReconSelectionWindowPresenter;
	}

	/// <summary>
	/// This needs Init to have run first, since it assigns the presenter.
	/// </summary>
	public void InitHuman(IHuman human)
	{
		_reconSelectionPresenter.Init(human);
	}
}
