/*
 * Builds a policeman behaviour. The static Create uses a fresh, empty state.
 */
using GameRolesBehaviourSystem;
using UnityEngine;

public class PolicemanBehaviourState : HumanBehaviourState
{
	public override IHumanBehaviour CreateBehaviour(IHuman human)
	{
		var policemanBehaviour = new PolicemanBehaviour();
		// The human is injected before Init receives this state.
		policemanBehaviour.Inject(human);
		policemanBehaviour.Init(this);
		return policemanBehaviour;
	}

	public static IHumanBehaviour Create(IHuman human)
	{
		var state = new PolicemanBehaviourState();
		var behaviour = state.CreateBehaviour(human);

		return behaviour;
	}
}
