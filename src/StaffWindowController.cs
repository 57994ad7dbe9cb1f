/// <summary>
/// Creates, hides and initializes the staff window on Init and exposes its presenter.
/// SetBuildingPresenter and SetStaffSlot forward to that presenter and need Init to have run first.
/// </summary>
public class StaffWindowController : BaseWindowController
{
    public StaffWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public StaffWindowPresenter Presenter { get; private set; }

    public override void Init()
    {
        _type = WindowType.StaffWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();

        Presenter = _presenter as StaffWindowPresenter;
        Presenter.Init();
    }

    public void SetBuildingPresenter(BuildingPresenter buildingPresenter)
    {
        Presenter.SetBuildingPresenter(buildingPresenter);
    }

    public void SetStaffSlot(int slot)
    {
        Presenter.SetStaffSlot(slot);
    }
}
