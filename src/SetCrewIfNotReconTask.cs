/*
 * Marks a human as crew unless its behaviour is a CrewReconBehaviour, finishing within OnStart so
 * Tick only returns the stored Succeed state.
 */
using System;
using Behaviour;
using Core.Data;
using CoreEditor;
using GameRolesBehaviourSystem;

[Serializable]
[Category("Human")]
public class SetCrewIfNotReconTask : TreeNode
{
	protected override void OnStart()
	{
		IHuman human = Context.Evaluate("human_key") as IHuman;

		CrewReconBehaviour crewReconBehaviour = human.Behaviour as CrewReconBehaviour;
		if (crewReconBehaviour == null)
		{
			human.SetPost(HumanCharacteristic.Post.Crew, true);
		}

		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
