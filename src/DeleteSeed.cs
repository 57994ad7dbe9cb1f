/*
 * Removes one seed of the StrainName strain when the player holds at least one, and succeeds
 * either way.
 */
using Behaviour;
using System;

[Serializable]
public class DeleteSeed : TreeNode
{
	public string StrainName;
	
	protected override void OnStart ()
	{
		var seed = Game.Controller.User.Planting.GetSeed (StrainName);
		if (seed != null && seed.Count.Value>0) {
			seed.Remove (1);
		}
		SetState(NodeState.Succeed);
	}
	
	public override NodeState Tick (float dt)
	{
		return State;
	}
}
