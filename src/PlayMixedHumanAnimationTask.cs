/*
 * Leaf that layers a configured animation through AddAnimation and stays Running until its
 * Finished event fires. Unlike the single-animation task, completion is tracked in a bool flag
 * reset on each start, while the state object is kept for stopping.
 */
using System;
using Behaviour;
using CoreEditor;
using GameConstants;

[Serializable, Category("Human Behaviour")]
public class PlayMixedHumanAnimationTask : HumanTask
{
	public string animationComponentKey = "HumanAnimationComponent";

	public Human.AnimationType animationType;

	public bool loop = true;

	[NonSerialized]
	private HumanAnimationComponent _animationComponent;

	[NonSerialized]
	private HumanAnimationComponent.AnimationState _animationState;

	/// <summary>
	/// Reset to false in OnStart, so a finish from an earlier run does not make a new run succeed
	/// immediately.
	/// </summary>
	private bool _animationFinished = false;

	public PlayMixedHumanAnimationTask()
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

		_animationFinished = false;
		_animationState = _animationComponent.AddAnimation(animationType, loop);
		_animationState.Finished += AnimationFinished;
	}

	public override NodeState Tick(float deltaTime)
	{
		if (!_animationFinished)
		{
			return SetState(NodeState.Running);
		}
		return SetState(NodeState.Succeed);
	}

	private void AnimationFinished(HumanAnimationComponent.AnimationState finishedAnimation)
	{
		// The handler only flips the flag and leaves _animationState set, which is why OnStop
		// checks the flag as well.
		_animationFinished = true;
		finishedAnimation.Finished -= AnimationFinished;
	}

	protected override void OnStop()
	{
		// An animation still playing when the task stops is stopped, and its finish no longer
		// reaches a later run of the task.
		if (!_animationFinished && _animationState != null)
		{
			_animationState.Finished -= AnimationFinished;
			_animationComponent.StopAnimation(_animationState);
		}

		base.OnStop();
	}
}
