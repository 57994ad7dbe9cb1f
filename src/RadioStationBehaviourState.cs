/*
 * Saved radio station state that builds its controller from this state and the building.
 */
using System.Collections.Generic;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

public class RadioStationBehaviourState : BuildingBehaviourState
{
	/// <summary>
	/// Not initialized here, so it is null unless it is assigned.
	/// </summary>
	public List<RadioPanelState> RadioPanels;

	public override IBuildingBehaviourController CreateController(IBuildingController building)
	{
		var behaviour = new RadioStationBehaviourController();
		behaviour.Init(this, building);
		return behaviour;
	}
}
