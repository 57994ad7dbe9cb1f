/*
 * Saved state for a hospital building: the human ids and medical records it keeps. The state
 * builds its controller and hands itself to that controller.
 */
using System.Collections.Generic;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

public class HospitalBehaviourState : BuildingBehaviourState
{
	public List<string> HumanIds = new List<string>();

	public List<MedicalRecordState> Records = new List<MedicalRecordState>();

	public override IBuildingBehaviourController CreateController(IBuildingController building)
	{
		// The controller is initialized with this state and the building before it is returned.
		var behaviour = new HospitalBehaviourController();
		behaviour.Init(this, building);
		return behaviour;
	}
}

public class MedicalRecordState
{
	/// <summary>
	/// Nullable, so a record can exist with no action id.
	/// </summary>
	public uint? ActionId;
	public string HumanId;
	public long StartTime;
	public long ExitTime;
}
