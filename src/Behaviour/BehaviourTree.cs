using System;
using Core.Data;
using Core.Serialization;
using UnityEngine;

namespace Behaviour
{
	/// <summary>
	/// Runs its root once per frame through the Director's scheduler, from the frame after Start
	/// until the root ends; then the root is stopped and the callback gets the ending state. Stop
	/// ends a run early, and the callback gets Stopped.
	/// </summary>
	[Serializable]
	public class BehaviourTree
	{
		public TreeNode Root;

		[NonSerialized]
		private Action<NodeState> _onFinished;
		[NonSerialized]
		private uint _updateKey;
		[NonSerialized]
		private bool _isRunning;

		public void Start(IDynamicContext context, Action<NodeState> onFinished)
		{
			if (_isRunning)
			{
				End();
			}

			_onFinished = onFinished;
			Root.Init(context);
			Root.Start();
			_isRunning = true;
			_updateKey = Director.Instance.Scheduler.ScheduleUpdate(Update, 0f);
		}

		public void Stop()
		{
			if (_isRunning)
			{
				Finish(NodeState.Stopped);
			}
		}

		public BehaviourTree DeepCopy()
		{
			var serializer = Serialization.Serializer;
			return serializer.DeSerializeFromString<BehaviourTree>(serializer.SerializeToString(this));
		}

		private void Update()
		{
			var state = Root.Tick(Time.deltaTime);
			if (state != NodeState.Running && _isRunning)
			{
				Finish(state);
			}
		}

		private void Finish(NodeState state)
		{
			End();
			var onFinished = _onFinished;
			_onFinished = null;
			if (onFinished != null)
			{
				onFinished(state);
			}
		}

		private void End()
		{
			_isRunning = false;
			if (Director.Exists)
			{
				Director.Instance.Scheduler.UnSchedule(_updateKey);
			}

			Root.Stop();
		}
	}
}
