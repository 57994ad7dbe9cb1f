/// <summary>
/// Creates and hides the plant grow window in the constructor and hands it the planter controller.
/// SetController can later point the same window at another planter without recreating the view.
/// </summary>
public class PlantGrowProcessWindowController : BaseWindowController
{
    private readonly PlantGrowProcessWindowPresenter _plantGrowProcessWindowPresenter;

    public PlantGrowProcessWindowController(WindowsPriority priority, IPlanterController controller) : base(priority)
    {
        _type = WindowType.PlantGrowProcessWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();

        _plantGrowProcessWindowPresenter = _presenter as PlantGrowProcessWindowPresenter;
        SetController(controller);
    }

    public void SetController(IPlanterController controller)
    {
        _plantGrowProcessWindowPresenter.SetPlanterController(controller);
    }
}
