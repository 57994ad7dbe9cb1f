/*
 * Plays an animation chosen by the human's facing and keeps the node running until that animation
 * reports it has finished. OnInit looks up the animation component in Context. OnStart picks the
 * animation, plays it and subscribes to its Finished event. The handler clears the stored state,
 * so Tick returns Running while a state is held and Succeed once it is cleared. OnStop
 * unsubscribes and stops an animation that is still playing. A CrewReconBehaviour that is not in
 * the Meeting state skips the animation and succeeds at once.
 */
using System;
using CoreEditor;
using static GameConstants.Human;
using GameRolesBehaviourSystem;
using UnityEngine;
using Debug = UnityEngine.Debug;

[System.Serializable, Category("Human Behaviour")]
public class CheckOrientationAndPlayAnimationTask : HumanTask
{
  [NonSerialized] private HumanAnimationComponent _animationComponent;
  [NonSerialized] private HumanAnimationComponent.AnimationState _animationState;
  public bool Loop;
  public string animationComponentKey = "HumanAnimationComponent";

  protected override void OnInit()
  {
    base.OnInit();
    _animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
  }

  protected override void OnStart()
  {
    base.OnStart();
    // Any other behaviour type, including a non-recon one, skips this check and goes on to play
    // the animation.
    if (_target.Controller.Behaviour as CrewReconBehaviour is CrewReconBehaviour behav)
    {
      if (behav.CurrentState != CrewReconBehaviour.ReconStates.Meeting)
      {
        SetState(Behaviour.NodeState.Succeed);
        return;
      }
    }
    AnimationType anim;
    var orientation = (HumanUtilities.Orientation)_target.Orientation;
    // Only RightBack and LeftBack choose bying; every other orientation chooses selling.
    if (orientation == HumanUtilities.Orientation.RightBack ||
        orientation == HumanUtilities.Orientation.LeftBack)
      anim = AnimationType.bying;
    else
      anim = AnimationType.selling;

    _animationState = _animationComponent.PlayAnimation(anim, Loop);
    _animationState.Finished += AnimationFinished;
  }


  private void AnimationFinished(HumanAnimationComponent.AnimationState finishedAnimation)
  {
    // Clearing the field is what lets the next Tick return Succeed instead of Running.
    _animationState = null;
    finishedAnimation.Finished -= AnimationFinished;
  }

  protected override void OnStop()
  {
    // A finished animation has already unsubscribed and cleared the field, so this block runs only
    // when the task is stopped mid-animation.
    if (_animationState != null)
    {
      _animationState.Finished -= AnimationFinished;
      _animationState.Stop();
      _animationComponent.StopAnimation(_animationState);
      _animationState = null;
    }

    base.OnStop();
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    if (_animationState != null)
      return SetState(Behaviour.NodeState.Running);

    return SetState(Behaviour.NodeState.Succeed);
  }
}
