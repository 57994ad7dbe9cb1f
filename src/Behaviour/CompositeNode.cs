using System;
using System.Collections.Generic;

namespace Behaviour
{
	/// <summary>
	/// Runs its children one at a time in order. A child that ends with Continue hands over to the
	/// next child within the same tick; any other ending state ends the composite with that state.
	/// Running past the last child ends it with Continue. Children are not stopped as they end: Stop
	/// on the composite stops every child started in this run.
	/// </summary>
	[Serializable]
	public abstract class CompositeNode : TreeNode
	{
		public List<TreeNode> Children = new List<TreeNode>();

		[NonSerialized]
		private int _current;
		[NonSerialized]
		private int _startedCount;

		protected abstract NodeState Continue { get; }

		protected override void OnInit()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].Init(Context);
			}
		}

		protected override void OnStart()
		{
			_current = 0;
			_startedCount = 0;
			StartCurrent();
		}

		public override NodeState Tick(float deltaTime)
		{
			while (_current < Children.Count)
			{
				var state = Children[_current].Tick(deltaTime);
				if (state == NodeState.Running)
				{
					return SetState(NodeState.Running);
				}

				if (state != Continue)
				{
					return SetState(state);
				}

				_current++;
				StartCurrent();
			}

			return SetState(Continue);
		}

		protected override void OnStop()
		{
			for (int i = 0; i < _startedCount; i++)
			{
				Children[i].Stop();
			}

			_startedCount = 0;
		}

		private void StartCurrent()
		{
			if (_current < Children.Count)
			{
				Children[_current].Start();
				_startedCount = _current + 1;
			}
		}
	}
}
