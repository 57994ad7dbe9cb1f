using System;
using CoreEditor;

namespace Behaviour
{
	/// <summary>
	/// Fails when every child fails; the first child that does not fail ends it.
	/// </summary>
	[Serializable]
	[Category("Basic")]
	public class Selector : CompositeNode
	{
		protected override NodeState Continue
		{
			get { return NodeState.Failed; }
		}
	}
}
