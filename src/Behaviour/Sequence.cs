using System;
using CoreEditor;

namespace Behaviour
{
	/// <summary>
	/// Succeeds when every child succeeds; the first child that does not succeed ends it.
	/// </summary>
	[Serializable]
	[Category("Basic")]
	public class Sequence : CompositeNode
	{
		protected override NodeState Continue
		{
			get { return NodeState.Succeed; }
		}
	}
}
