/// <summary>
/// Состояние поведения здания
/// </summary>
public abstract class BuildingBehaviourState
{
    /// <summary>
    /// The sell, grow and warehouse states pass themselves and the building to the new controller's
    /// Init.
    /// </summary>
    public abstract IBuildingBehaviourController CreateController(IBuildingController building);
}
