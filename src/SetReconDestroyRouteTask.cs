/*
 * Sends a recon human to the nearest destroy waypoint and finishes when it stops moving. OnStart
 * sets the waypoint and subscribes to changes of IsMoving. The handler sets Succeed once IsMoving
 * turns false, and Tick only reports the state that the handler or OnStart left.
 */
using CoreEditor;
using GameRolesBehaviourSystem;
using static Game;
using UnityEngine;

[System.Serializable, Category("Human Behaviour/Recon")]
public class SetReconDestroyRouteTask : HumanTask
{
  protected override void OnInit()
  {
    base.OnInit();
  }

  protected override void OnStart()
  {
    var balancer = Controller.RouteBalancer;
    var waypoint = balancer.GetNearestWaypointForDestroy(_target.transform.position);
    // With no waypoint the node fails at once and nothing is subscribed, so OnMoveChanged never
    // runs.
    if (waypoint != null)
    {
      _target.Waypoint.Set(waypoint.WaypointController);
      _target.HumanMovementComponent.IsMoving.ValueChanged += OnMoveChanged;
    }
    else
      SetState(Behaviour.NodeState.Failed);
  }

  private void OnMoveChanged(bool value)
  {
    if (!value)
    {
      // Unsubscribing before succeeding means the handler fires only once per start.
      _target.HumanMovementComponent.IsMoving.ValueChanged -= OnMoveChanged;
      SetState(Behaviour.NodeState.Succeed);
    }
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    return State;
  }
}
