/*
 * Product select window controller. Init creates the view, hooks the use panel's plant-use event
 * and the user's seed collection changes, and fills the window with the current seeds. A strain
 * chosen for use is added to the planter set through SetLinkedPlanter, if any.
 */
using System.Collections.Specialized;
using PlantsModels;

public class ProductSelectWindowController : BaseWindowController
{
    private ProductSelectWindowPresenter _productSelectWindowPresenter;
    private PlanterPresenter _linkedPlanterPresenter;

    public ProductSelectWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        _type = WindowType.ProductSelectWindow;
        _presenter = CreateWindowView(_canvas, Type);

        _productSelectWindowPresenter = (ProductSelectWindowPresenter) _presenter;
        _productSelectWindowPresenter.Init();
        // Removing before adding keeps a repeated Init from attaching the handler twice.
        _productSelectWindowPresenter.UsePanelPresenter.OnPlantUseEvent -= HandleOnPlantUseEvent;
        _productSelectWindowPresenter.UsePanelPresenter.OnPlantUseEvent += HandleOnPlantUseEvent;
        // Any add, remove or reset in the seeds refreshes the whole list rather than applying only
        // the change.
        Game.Controller.User.Planting.Seeds.CollectionChanged += OnUsersPlantSeedChanged;
        UpdatedPlantStrains();
    }

    public void SetSelected(PlantStrain plant)
    {
        _productSelectWindowPresenter.Select(plant);
    }

    public void UpdateBuffs(Buffs buffs)
    {
        _productSelectWindowPresenter.UpdateBuffs(buffs);
    }

    public void SetLinkedPlanter(PlanterPresenter planterPresenter)
    {
        _linkedPlanterPresenter = planterPresenter;
    }

    private void OnUsersPlantSeedChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdatedPlantStrains();
    }

    private void UpdatedPlantStrains()
    {
        _productSelectWindowPresenter.SetPlants(Game.Controller.User.Planting.Seeds);
    }

    private void HandleOnPlantUseEvent(PlantStrain strain)
    {
        // With no linked planter, the chosen strain is dropped silently.
        if (_linkedPlanterPresenter != null)
        {
            _linkedPlanterPresenter.AddNewPlantStrain(strain);
        }
    }
}
