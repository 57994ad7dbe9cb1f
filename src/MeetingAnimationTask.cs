/*
 * Plays a meeting animation on a human until it ends. OnInit resolves the animation component from
 * the context, and OnStart picks selling or bying from the target's orientation and subscribes to
 * the returned state's Finished event. Tick reports Running until that event clears the state, and
 * OnStop tears down an unfinished animation.
 */
using System;
using Behaviour;
using CoreEditor;
using UnityEngine;

[Serializable]
[Category("Human Behaviour")]
public class MeetingAnimationTask : HumanTask
{
	public string animationComponentKey = "HumanAnimationComponent";
	public bool loop = true;

	[NonSerialized]
	private HumanAnimationComponent _animationComponent;

	[NonSerialized]
	private HumanAnimationComponent.AnimationState _animationState;

	protected override void OnInit() {
		base.OnInit();
		_animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
	}

	protected override void OnStart() {
		base.OnStart();
		GameConstants.Human.AnimationType animationType = GameConstants.Human.AnimationType.selling;
		// Only the two front orientations choose selling; every other orientation falls through to
		// bying.
		if (_target.Orientation.Value == HumanUtilities.Orientation.LeftFront || _target.Orientation.Value == HumanUtilities.Orientation.RightFront) {
			animationType = GameConstants.Human.AnimationType.selling;
		} else {
			animationType = GameConstants.Human.AnimationType.bying;
		}
		_animationState = 
			_animationComponent.PlayAnimation(animationType, loop);
		_animationState.Finished += AnimationFinished;
	}

	public override NodeState Tick(float deltaTime)
	{
		if (_animationState != null) {
			// A non-null state means Finished has not fired yet, so the node keeps running.
			return SetState(NodeState.Running);
		}
		return SetState(NodeState.Succeed);
	}

	private void AnimationFinished(HumanAnimationComponent.AnimationState finishedAnimation) {
		_animationState = null;
		finishedAnimation.Finished -= AnimationFinished;
	}

	protected override void OnStop() {
		if (_animationState != null) {
			// Unsubscribing before stopping means AnimationFinished cannot run for this state
			// during teardown.
			_animationState.Finished -= AnimationFinished;
			_animationState.Stop();
			_animationComponent.StopAnimation (_animationState);
			_animationState = null;
		}
		base.OnStop();
	}
}
