/*
 * Leaf that plays one configured animation and stays Running until it finishes: OnStart starts it
 * and subscribes to its Finished event, the handler clears the stored state, and Tick reports
 * Succeed once that state is null.
 */
using System;
using Behaviour;
using CoreEditor;
using GameConstants;

[Serializable, Category("Human Behaviour")]
public class PlayHumanAnimationTask : HumanTask
{
	public string animationComponentKey = "HumanAnimationComponent";

	public GameConstants.Human.AnimationType animationType;

	public bool loop = true;

	[NonSerialized]
	private HumanAnimationComponent _animationComponent;

	[NonSerialized]
	private HumanAnimationComponent.AnimationState _animationState;

	public PlayHumanAnimationTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();

		_animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
	}

	protected override void OnStart()
	{
		base.OnStart();

		_animationState = _animationComponent.PlayAnimation(animationType, loop);
		_animationState.Finished += AnimationFinished;
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_animationState != null)
		{
			return SetState(NodeState.Running);
		}
		return SetState(NodeState.Succeed);
	}

	private void AnimationFinished(HumanAnimationComponent.AnimationState finishedAnimation)
	{
		_animationState = null;
		finishedAnimation.Finished -= AnimationFinished;
	}

	protected override void OnStop()
	{
		// Stopping before the finish unsubscribes first so a late Finished event cannot reach the
		// next run, then halts the animation on both the state and the component.
		if (_animationState != null)
		{
			_animationState.Finished -= AnimationFinished;
			_animationState.Stop();
			_animationComponent.StopAnimation(_animationState);
			_animationState = null;
		}

		base.OnStop();
	}
}
