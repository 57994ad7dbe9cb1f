/// <summary>
/// Tutorial rule that looks up the building by BuildingKey in OnStart, reports done while that
/// building's look is Inside, and drops the reference in OnStop.
/// </summary>
public class BuildingEnteringRule : BaseTutorialRule
{
    public string BuildingKey;

    private IBuildingController _building;

    protected override void OnStart()
    {
        _building = Game.Controller.City.GetBuilding(BuildingKey);
    }
    
    public override bool Update()
    {
        return _building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside;
    }
    
    protected override void OnStop()
    {
        _building = null;
    }
}
