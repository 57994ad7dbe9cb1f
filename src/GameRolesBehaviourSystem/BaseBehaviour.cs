using System;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// Holds the end handlers that a behaviour exposes through IHumanBehaviour.
	/// </summary>
	public abstract class BaseBehaviour
	{
		protected Action OnFinished;
		protected Action OnFailed;
	}
}
