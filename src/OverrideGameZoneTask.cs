/*
 * Takes the tutorial game zone stored under ZoneKey and either overrides the original zone or,
 * with Restore, puts the original back, then succeeds.
 */
using Core.Data;

[System.Serializable]
public class OverrideGameZoneTask : Behaviour.TreeNode
{
	#region Public properties
	public string ZoneKey;
	public bool Restore;
	#endregion
	
	public OverrideGameZoneTask()
	{
	}
	
	#region Overrides

	protected override void OnStart()
	{
		var zone = Context.Evaluate<ITutorialGameZone>(ZoneKey);
		if (Restore)
		{
			zone.RestoreOriginalZone();
		}
		else
		{
			zone.OverrideOriginalZone();
		}
		
		SetState(Behaviour.NodeState.Succeed);
	}

	public override Behaviour.NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
