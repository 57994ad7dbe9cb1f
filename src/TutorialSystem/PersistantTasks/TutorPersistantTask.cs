using System;

namespace TutorialSystem.PersistantTasks
{
	/// <summary>
	/// Base persistent tutorial task.
	/// </summary>
	[Serializable]
	public abstract class TutorPersistantTask : Behaviour.TreeNode
	{
		/// <summary>
		/// The key.
		/// </summary>
		public string Key;
		
		/// <summary>
		/// Always succeeds.
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public override Behaviour.NodeState Tick(float deltaTime)
		{
			// Default for subclasses that do not override Tick: the task finishes on its first
			// tick.
			return Behaviour.NodeState.Succeed;
		}

	}
}
