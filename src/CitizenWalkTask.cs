/*
 * Waits while the human's movement component reports it is moving, with a looping walk animation
 * playing, and succeeds as soon as movement stops. The task sets no destination itself; it only
 * watches IsMoving. On success, and again in OnStop, it can turn the human to the orientation
 * given by the last waypoint it targeted. OnStop then switches to a looping idle animation. Both
 * components are looked up from Context by configurable keys in OnInit.
 */
using System;
using CoreEditor;
using static GameConstants.Human;
using GameRolesBehaviourSystem;
using static Game;
using PathfindingSystem;
using UnityEngine;

[System.Serializable, Category("Human Behaviour")]
public class CitizenWalkTask : HumanTask
{
  [NonSerialized] private HumanMovementComponent _movementComponent;
  [NonSerialized] private HumanAnimationComponent _animationComponent;
  [SerializeField] private string movementComponentKey = "HumanMovementComponent";
  [SerializeField] private string animationComponentKey = "HumanAnimationComponent";
  /// <summary>
  /// When true, UpdateOrientation applies the last target waypoint's orientation; when false the
  /// facing is left as it is.
  /// </summary>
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
    _animationComponent.PlayAnimation(AnimationType.walking, true);
  }

  private void TestCallback(string an)
  {
    Debug.Log("Received animation " + an + " ended callback.");
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    if (_movementComponent.IsMoving.Value)
      return SetState(Behaviour.NodeState.Running);

    UpdateOrientation();
    return SetState(Behaviour.NodeState.Succeed);
  }

  protected override void OnStop()
  {
    UpdateOrientation();
    if (_animationComponent != null)
      _animationComponent.PlayAnimation(AnimationType.idle, true);
    
  }

  /// <summary>
  /// Does nothing when the flag is off, the movement component was not found, or no waypoint has
  /// been targeted yet.
  /// </summary>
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
