/*
 * Gives the human found under HumanKey a new citizen behaviour on its presenter. It stores the
 * presenter and its movement component in the context under fixed keys, and fails when no human is
 * found.
 */
using System;
using Behaviour;
using Core;
using Core.Data;

[Serializable]
public class SetCitizenTask : TreeNode
{
	public string HumanKey;
	
	public SetCitizenTask()
	{
	}
	
	protected override void OnStart()
	{
		var human = Game.Controller.User.Humans.GetHuman(HumanKey);
		
		if (human == null)
		{
			SetState(NodeState.Failed);
			return;
		}
		
		var behaviour = new GameRolesBehaviourSystem.CitizenHumanBehaviour(human.GetPresenter(), null);
		human.GetPresenter().BehaviourComponent.SetBehaviour(behaviour);
		
		// TutorialWalkNode reads "HumanPresenter" by default, so this key links the two nodes.
		Context.Set("HumanPresenter",human.GetPresenter());
		Context.Set("HumanMovementComponent",human.GetPresenter().HumanMovementComponent);
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
