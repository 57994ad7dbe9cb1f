using System;
using Core.Data;
using Core.Serialization;

namespace Behaviour
{
	/// <summary>
	/// A node of a behaviour tree: Init binds the context, Start begins a run (State is Running until
	/// the node sets another), Tick advances it, Stop ends it.
	/// </summary>
	[Serializable]
	public abstract class TreeNode
	{
		[NonSerialized]
		private IDynamicContext _context;
		[NonSerialized]
		private NodeState _state;

		[SerializeIgnore]
		public IDynamicContext Context
		{
			get { return _context; }
		}

		[SerializeIgnore]
		public NodeState State
		{
			get { return _state; }
		}

		public void Init(IDynamicContext context)
		{
			_context = context;
			OnInit();
		}

		public void Start()
		{
			_state = NodeState.Running;
			OnStart();
		}

		public void Stop()
		{
			OnStop();
		}

		public abstract NodeState Tick(float deltaTime);

		protected NodeState SetState(NodeState state)
		{
			_state = state;
			return state;
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnStop()
		{
		}
	}
}
