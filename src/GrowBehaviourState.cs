/*
 * Behaviour state for a grow building, storing planters and weed containers; CreateController
 * builds a GrowHouseBehaviourController and initializes it with this state and the building.
 */
using System.Collections.Generic;

/// <summary>
/// Состояние поведения для здания-теплицы
/// </summary>
public class GrowBehaviourState : BuildingBehaviourState
{
	public List<PlanterState> Planters;
	public List<WeedContainerState> WeedContainers;

	public override IBuildingBehaviourController CreateController(IBuildingController building)
	{
		var result = new GrowHouseBehaviourController();
		result.Init(this, building);
		return result;
	} 
}
