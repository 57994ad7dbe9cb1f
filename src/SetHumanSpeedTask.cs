/*
 * Reads a speed from Context under SpeedKey and applies it to the human's movement component,
 * succeeding in a single tick.
 */
using CoreEditor;
using GameRolesBehaviourSystem;
using static Game;
using PathfindingSystem;
using UnityEngine;

[System.Serializable, Category("Human Behaviour")]
public class SetHumanSpeedTask : HumanTask
{
  public string routeComponentKey = "HumanRouteComponent";
  public string SpeedKey = "HumanSpeed";

  protected override void OnInit()
  {
    base.OnInit();
  }


  public override Behaviour.NodeState Tick(float deltaTime)
  {
    float speed = Context.Evaluate<float>(SpeedKey);
    
    // A speed of zero leaves the current speed unchanged; any other value, negative included, is
    // applied.
    if (speed != 0)
      _target.HumanMovementComponent.Speed = speed;

    return SetState(Behaviour.NodeState.Succeed);
  }
}
