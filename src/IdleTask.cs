/*
 * Leaf that, on each start, clears the human's waypoint and starts a looping idle animation, then
 * succeeds on its first tick, leaving the animation playing.
 */
using System;
using Behaviour;
using CoreEditor;
using GameConstants;

[Serializable, Category("Human Behaviour")]
public class IdleTask : HumanTask
{
	[NonSerialized]
	private HumanAnimationComponent _animationComponent;

	public IdleTask()
	{
	}

	protected override void OnStart()
	{
		base.OnStart();
		_target.Waypoint.Set(null, false);

		_animationComponent = Context.Evaluate<HumanAnimationComponent>("HumanAnimationComponent");
		_animationComponent.PlayAnimation(Human.AnimationType.idle, true);
	}

	public override NodeState Tick(float deltaTime)
	{
		return SetState(NodeState.Succeed);
	}
}
