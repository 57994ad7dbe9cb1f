/// <summary>
/// Creates and hides the quest window on Init and fills it with quest data. UpdateData refills the
/// same presenter, so it relies on Init having run first.
/// </summary>
public class QuestWindowController : BaseWindowController
{
    private QuestWindowPresenter _questWindowPresenter;

    public QuestWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        _type = WindowType.QuestWindow;
        _presenter = CreateWindowView(_canvas, _type);
        _presenter.Hide();

        _questWindowPresenter = _presenter as QuestWindowPresenter;

        _questWindowPresenter.SetupQuestUiData();
    }

    public override void UpdateData()
    {
        _questWindowPresenter.SetupQuestUiData();
    }
}
