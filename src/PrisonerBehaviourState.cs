/*
 * Builds a prisoner behaviour from the human alone. The state carries no data.
 */
using UnityEngine;

public class PrisonerBehaviourState : HumanBehaviourState
{
	public override IHumanBehaviour CreateBehaviour(IHuman human)
	{
		var prisonerBehaviour = new GameRolesBehaviourSystem.PrisonerBehaviour(human);
		
		return prisonerBehaviour;
	}

	/// <summary>
	/// A convenience method that makes a fresh state and builds a behaviour for the human.
	/// </summary>
	public static IHumanBehaviour Create(IHuman human)
	{
		var state = new PrisonerBehaviourState();
		var behaviour = state.CreateBehaviour(human);

		return behaviour;
	}
}
