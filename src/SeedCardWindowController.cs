/*
 * Seed card window controller. Init creates, hides and initializes the view, and must run before
 * UpdateSeedInfoData. That method passes a plant strain and the market panel flag, default true,
 * to the presenter.
 */
using PlantsModels;

public class SeedCardWindowController : BaseWindowController
{
    private SeedCardWindowPresenter _seedCardWindowPresenter;

    public SeedCardWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        _type = WindowType.SeedCardWindow;
        _presenter = CreateWindowView(_canvas, _type);
        _presenter.Hide();

        _seedCardWindowPresenter = (SeedCardWindowPresenter)_presenter;
        _seedCardWindowPresenter.Init();
    }

    public void UpdateSeedInfoData(PlantStrain plantStrain, bool needShowMarketPanel = true)
    {
        _seedCardWindowPresenter.UpdateUiData(plantStrain, needShowMarketPanel);
    }
}
