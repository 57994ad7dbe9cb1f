/// <summary>
/// Tutorial rule that looks up the building by BuildingKey at start and reports done on each Update
/// where the current selection equals it.
/// </summary>
public class BuildingSelectionRule : BaseTutorialRule
{
    public string BuildingKey;

    private ISelectable _building;    

    protected override void OnStart()
    {
        _building = Game.Controller.City.GetBuilding(BuildingKey);
    }
    
    public override bool Update()
    {
        return Game.Controller.SelectedItem.Value == _building;
    }
    
    protected override void OnStop()
    {
        _building = null;
    }
}
