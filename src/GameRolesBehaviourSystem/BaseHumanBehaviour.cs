using System;
using Behaviour;
using Core.Data;

namespace GameRolesBehaviourSystem
{
	/// <summary>
	/// A behaviour that runs one behaviour tree over its context: Activate starts it, Deactivate stops
	/// it. A tree that fails raises OnFailed; one that succeeds or is stopped raises OnFinished.
	/// </summary>
	public abstract class BaseHumanBehaviour : BaseBehaviour, IHumanBehaviour
	{
		protected BehaviourTree _behaviourTree;
		protected IDynamicContext _treeContext;

		event Action IHumanBehaviour.OnFinished
		{
			add { OnFinished += value; }
			remove { OnFinished -= value; }
		}

		event Action IHumanBehaviour.OnFailed
		{
			add { OnFailed += value; }
			remove { OnFailed -= value; }
		}

		public virtual void Activate()
		{
			if (_behaviourTree == null)
			{
				Logger.Error.Log(this, GetType().Name + " has no behaviour tree");
				return;
			}

			_behaviourTree.Start(_treeContext, BehaviourTree_OnFinished);
		}

		public virtual void Deactivate()
		{
			if (_behaviourTree != null)
			{
				_behaviourTree.Stop();
			}
		}

		public virtual HumanBehaviourState GetState()
		{
			return null;
		}

		private void BehaviourTree_OnFinished(NodeState state)
		{
			if (state == NodeState.Failed)
			{
				if (OnFailed != null)
				{
					OnFailed();
				}
			}
			else if (OnFinished != null)
			{
				OnFinished();
			}
		}
	}
}
