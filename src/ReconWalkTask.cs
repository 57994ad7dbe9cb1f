/*
 * Waits while a recon human walks, keeping a looping walk animation playing as long as the
 * movement component reports movement in progress, then succeeds. OnStart plays the walk animation
 * only if the human is already moving or searching for a path. If the animation is missing, Tick
 * adds it. When setOrientationOnFinish is set, the last target waypoint's orientation is applied
 * on finish or when the task is stopped mid-walk. OnStop then switches to a looping idle
 * animation.
 */
using System;
using CoreEditor;
using static GameConstants.Human;
using GameRolesBehaviourSystem;
using static Game;
using UnityEngine;

[Serializable, Category("Human Behaviour")]
public class ReconWalkTask : HumanTask
{
  [NonSerialized] private HumanMovementComponent _movementComponent;
  [NonSerialized] private HumanAnimationComponent _animationComponent;
  [SerializeField] private string movementComponentKey = "HumanMovementComponent";
  [SerializeField] private string animationComponentKey = "HumanAnimationComponent";
  public bool setOrientationOnFinish;

  protected override void OnInit()
  {
    base.OnInit();
    _movementComponent = Context.Evaluate<HumanMovementComponent>(movementComponentKey);
    _animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
  }

  protected override void OnStart()
  {
    base.OnStart();
    if (_movementComponent.IsMoving.Value || _movementComponent.IsInPathSearching)
    {
       _animationComponent.PlayAnimation(AnimationType.walking, true);
    }

  }

  private void TestCallback(string an)
  {
    Debug.Log("Received animation " + an + " ended callback.");
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    if (_movementComponent.IsInProgress)
    {
      // This covers a start where the human was not yet moving, so OnStart played nothing, and any
      // case where the walk animation has been removed.
      if (!_animationComponent.ContainsAnimation(AnimationType.walking))
        _animationComponent.PlayAnimation(AnimationType.walking, true);

      return SetState(Behaviour.NodeState.Running);
    }
    if (setOrientationOnFinish)
      UpdateOrientation();
    return SetState(Behaviour.NodeState.Succeed);
  }

  protected override void OnStop()
  {
    // A task that ended with Succeed has already updated orientation in Tick, so only a stop while
    // Running does it here.
    if (State == Behaviour.NodeState.Running && setOrientationOnFinish)
      UpdateOrientation();

    if (_animationComponent != null)
      _animationComponent.PlayAnimation(AnimationType.idle, true);
  }

  private void UpdateOrientation()
  {
    if (setOrientationOnFinish && _movementComponent != null)
    {
      var waypoint = _movementComponent.LastTargetWaypoint.Value;
      if(waypoint !=  null)
        waypoint.SetHumanOrientation(_target);
    }
  }
}
