/*
 * A basic tree node that writes its text to the Unity console, then succeeds.
 */
using UnityEngine;
using CoreEditor;

namespace Behaviour
{
    [System.Serializable]
    [Category("Basic")]
	public class LogTask : TreeNode
	{
		public string text;

		public LogTask () { }

		public override NodeState Tick (float deltaTime)
		{
			Debug.Log (text);
			return SetState (NodeState.Succeed);
		}
	}
}
