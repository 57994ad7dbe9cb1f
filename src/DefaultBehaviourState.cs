/// <summary>
/// Creates a BuildingDefaultBehaviourController without calling Init and without using the building
/// argument.
/// </summary>
public class DefaultBehaviourState : BuildingBehaviourState
{
    public override IBuildingBehaviourController CreateController(IBuildingController building)
    {
        var result = new BuildingDefaultBehaviourController();
        return result;
    }
}
