/*
 * A basic tree node that does nothing and succeeds on every tick.
 */
using UnityEngine;
using CoreEditor;

namespace Behaviour
{
	[System.Serializable]
	[Category("Basic")]
	public class Noop :
	TreeNode
	{
		public Noop () { }

		public override NodeState Tick (float dt)
		{
			return SetState (NodeState.Succeed);
		}
	}
}
