using System;
using CoreEditor;

namespace Behaviour
{
	/// <summary>
	/// Starts its child again, from the next tick, each time it succeeds; any other ending state of
	/// the child ends the repeat with that state. Stop on the repeat stops the child.
	/// </summary>
	[Serializable]
	[Category("Basic")]
	public class Repeat : TreeNode
	{
		public TreeNode Child;

		[NonSerialized]
		private bool _restart;

		protected override void OnInit()
		{
			Child.Init(Context);
		}

		protected override void OnStart()
		{
			_restart = false;
			Child.Start();
		}

		public override NodeState Tick(float deltaTime)
		{
			if (_restart)
			{
				_restart = false;
				Child.Start();
			}

			var state = Child.Tick(deltaTime);
			if (state == NodeState.Succeed)
			{
				_restart = true;
				return SetState(NodeState.Running);
			}

			return SetState(state);
		}

		protected override void OnStop()
		{
			Child.Stop();
		}
	}
}
