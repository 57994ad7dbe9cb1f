/*
 * Three tasks that give a recon human somewhere to go. GetReconRouteTask asks the route balancer
 * for a single waypoint and sets it directly on the human. SetReconRouteTask and SetTargetTask
 * build an array of waypoints and store it on a ReconRouteController looked up from Context. Each
 * task succeeds when it produced a route and fails otherwise, all within one Tick.
 */
using System;
using CoreEditor;
using GameRolesBehaviourSystem;
using static Game;
using PathfindingSystem;
using UnityEngine;

[Serializable, Category("Human Behaviour")]
public class GetReconRouteTask : HumanTask
{
  public string routeComponentKey = "HumanRouteComponent";

  protected override void OnInit()
  {
    base.OnInit();
  }

  protected override void OnStart()
  {
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    // The balancer is queried on every Tick; a null result fails the node rather than waiting.
    var waypoint = Controller.RouteBalancer.GetRouteForReconer(_target.Controller);
    if (waypoint != null)
    {
      _target.Waypoint.Set(waypoint);
      return SetState(Behaviour.NodeState.Succeed);
    }

    return SetState(Behaviour.NodeState.Failed);
  }
}

[Serializable, Category("Human Behaviour/Recon")]
public class SetReconRouteTask : HumanTask
{
  public string routeComponentKey = "HumanRouteComponent";

  [NonSerialized] private ReconRouteController _routeController;

  [NonSerialized] private ReconPresenter _recon;
  public ReconRouteTypes Type;

  protected override void OnInit()
  {
    base.OnInit();
    _routeController = Context.Evaluate<ReconRouteController>(routeComponentKey);
  }

  protected override void OnStart()
  {
    // The recon presenter is taken from the ViewController singleton each time the task starts.
    _recon = ViewController.Instance.CityPresenter.Recon;
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    // Fails at once for any human whose behaviour is not a CrewReconBehaviour.
    var reconBehaviour = _target.Controller.Behaviour as CrewReconBehaviour;
    if (reconBehaviour == null)
      return SetState(Behaviour.NodeState.Failed);
    WaypointController[] route = null;
    // An exception from route building is logged and leaves route null, so the node fails instead
    // of throwing out of Tick.
    try
    {
      if (Type == ReconRouteTypes.ContinueMoving)
      {
        // After meeting a cop or a gang, the route keeps the current direction of travel; with no
        // last event or any other event, a fresh route is built.
        if (reconBehaviour.LastEvent != null &&
            (reconBehaviour.LastEvent.Type == ReconEventTypes.MeetTheCop ||
             reconBehaviour.LastEvent.Type == ReconEventTypes.MeetTheGang))
          route = _recon.GetRouteKeepingDirection(reconBehaviour, _target.HumanMovementComponent);
        else
          route = _recon.GetRoute(reconBehaviour);
      }
      else if (Type == ReconRouteTypes.StartMoving)
        route = _recon.GetRoute(reconBehaviour);
      else if (Type == ReconRouteTypes.ToClosestBuilding)
        route = _recon.GetRouteToBuilding(reconBehaviour);
      else if (Type == ReconRouteTypes.ToClosestOwnedBuilding)
        route = _recon.GetRouteToOwnedBuilding(reconBehaviour);
    }
    catch (Exception e)
    {
      Debug.LogException(e);
    }

    if (route != null)
    {
      _routeController.Route = route;
      return SetState(Behaviour.NodeState.Succeed);
    }
    return SetState(Behaviour.NodeState.Failed);
  }

  /// <summary>
  /// Selects which presenter method builds the route in Tick; a value matched by no branch leaves
  /// the route null and fails.
  /// </summary>
  public enum ReconRouteTypes
  {
    ContinueMoving,
    StartMoving,
    ToClosestBuilding,
    ToClosestOwnedBuilding
  }
}

[Serializable, Category("Human Behaviour/Recon")]
public class SetTargetTask : HumanTask
{
  public string RouteComponentKey = "HumanRouteComponent";
  public string TargetKey = "TargetPos";

  [NonSerialized] private ReconRouteController _routeController;

  protected override void OnInit()
  {
    base.OnInit();
    _routeController = Context.Evaluate<ReconRouteController>(RouteComponentKey);
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    // The target position is read from Context on every Tick, so a changed value gives a new
    // route.
    var target = Context.Evaluate<Vector3>(TargetKey);
    // The route has two entries: the waypoint nearest to the current position and the waypoint
    // nearest to the target.
    var route = CreateRoute("_dynamicRoute", _target.Controller.Position.Value, target);
    // CreateRoute returns one slot per position, so the length here is 2 even when a slot is null.
    if (route != null && route.Length > 0)
    {
      _routeController.Route = route;
      return SetState(Behaviour.NodeState.Succeed);
    }

    return SetState(Behaviour.NodeState.Failed);
  }

  private WaypointController[] CreateRoute(string name, params Vector3[] poses)
  {
    // Policemen pass true to the balancer's nearest-waypoint lookup, while everyone else passes
    // false.
    var isPoliceman = _target.Controller.Post.Value == HumanCharacteristic.Post.Policeman;
    var waypoints = new WaypointController[poses.Length];
    for (var i = 0; i < poses.Length; i++)
    {
      var waypoint = Controller.RouteBalancer.GetNearestWaypointForPosition(poses[i], isPoliceman);
      if (waypoint != null)
        waypoints[i] = waypoint.WaypointController;
      else
        Debug.LogError("Could not found waypoint at position: " + poses[i]);
    }

    return waypoints;
  }
}
