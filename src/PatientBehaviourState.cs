/*
 * Builds a patient behaviour for a human. The state holds no data and is not passed to the
 * behaviour.
 */
using UnityEngine;

public class PatientBehaviourState : HumanBehaviourState
{
	public override IHumanBehaviour CreateBehaviour(IHuman human)
	{
		var patientBehaviour = new GameRolesBehaviourSystem.PatientBehaviour(human);
		
		return patientBehaviour;
	}

	public static IHumanBehaviour Create(IHuman human)
	{
		var state = new PatientBehaviourState();
		var behaviour = state.CreateBehaviour(human);

		return behaviour;
	}
}
