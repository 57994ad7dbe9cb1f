/*
 * Abstract base for saved human states that build a behaviour for a given human.
 */
using UnityEngine;

public abstract class HumanBehaviourState
{
	public abstract IHumanBehaviour CreateBehaviour(IHuman human);
}
