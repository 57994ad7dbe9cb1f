/*
 * Saved state for a police building: the human ids and police records it keeps. It builds its
 * controller.
 */
using System.Collections.Generic;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

public class PoliceBehaviourState : BuildingBehaviourState
{
	public List<string> HumanIds = new List<string>();

	public List<PoliceRecordState> Records = new List<PoliceRecordState>();

	public override IBuildingBehaviourController CreateController(IBuildingController building)
	{
		// The controller gets this state and the building through Init before it is returned.
		var behaviour = new PoliceBehaviourController();
		behaviour.Init(this, building);
		return behaviour;
	}
}

public class PoliceRecordState
{
	/// <summary>
	/// Nullable, so a record can exist with no action id.
	/// </summary>
	public uint? ActionId;
	public string HumanId;
	public long StartTime;
	public long ExitTime;
}
