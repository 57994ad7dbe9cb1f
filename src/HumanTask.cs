/*
 * Base class for human leaves; at init it stores the context's HumanPresenter in _target for
 * subclasses.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable, Category("Human Behaviour")]
public abstract class HumanTask : TreeNode
{
	[NonSerialized]
	protected HumanPresenter _target;

	public HumanTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		// The as cast gives null rather than throwing when the value is no HumanPresenter.
		_target = Context.Evaluate("HumanPresenter") as HumanPresenter;
	}

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnStop()
	{
		base.OnStop();
	}

	public override NodeState Tick(float deltaTime)
	{
		return SetState(NodeState.Succeed);
	}
}
