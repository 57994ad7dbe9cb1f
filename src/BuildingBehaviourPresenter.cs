using UnityEngine;

/// <summary>
/// View of a building's behaviour, found among the building's children and bound to the
/// building's behaviour controller.
/// </summary>
public abstract class BuildingBehaviourPresenter : MonoBehaviour
{
    public abstract IBuildingBehaviourController BaseController { get; }

    public abstract void Init(IBuildingBehaviourController controller);
}
