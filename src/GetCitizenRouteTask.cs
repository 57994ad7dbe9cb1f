/*
 * Decides what a citizen on the road network does next each time it reaches a crossroad. Tick acts
 * only when the human is not mid-movement or has entered the crossroad behaviour's activation
 * radius; otherwise it succeeds without change. The branches are checked in order. A human already
 * marked for destruction is handed to DestroyHumanBehaviour once it stops. A funnel connection
 * stops the crossroad system and deactivates the behaviour. An unpurchased, enabled citizen with
 * no life points and no post is marked for destruction. Otherwise the task takes the next
 * connection, sets the waypoint, may show a suspicion emoji, and charges the connection's weight
 * to life points.
 */
using System;
using CoreEditor;
using GameRolesBehaviourSystem;
using static Game;
using PathfindingSystem;
using UnityEngine;

[System.Serializable, Category("Human Behaviour")]
public class GetCitizenRouteTask : HumanTask
{
  [NonSerialized] private CitizenCrossRoadBehaviour _crossRoadBehaviour;
  public string EmojiName;
  public string EmojiGroup;
  public float Delay;

  protected override void OnInit()
  {
    base.OnInit();
  }

  protected override void OnStart()
  {
    // The crossroad behaviour is looked up again on every start, not once in OnInit.
    _crossRoadBehaviour = Context.Evaluate<CitizenCrossRoadBehaviour>("HumanCrossRoad");
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    if (!_target.HumanMovementComponent.IsInProgress || _crossRoadBehaviour.InActivateRadius(_target.Controller.Position.Value))
    {
      if (_target.Controller.WaitDestroy.Value)
      {
        // While a marked human is still moving toward the destroy zone, nothing happens and the
        // task succeeds below, so it is checked again on a later tick.
        if (!_target.HumanMovementComponent.IsInProgress)
        {
          _target.BehaviourComponent.SetBehaviour(new DestroyHumanBehaviour(_target));
          return SetState(Behaviour.NodeState.Stopped);
        }
      }
      else if (_crossRoadBehaviour.CurrentRoadConnection != null && _crossRoadBehaviour.CurrentRoadConnection.Connection.Type == TypeConnection.Funnel)
      {
        _crossRoadBehaviour.StopSystem();
        _target.BehaviourComponent.DeactiveActiveBehaviour();
        return SetState(Behaviour.NodeState.Stopped);
      }
      else if (!_target.Controller.Purchased.Value && _target.Controller.LifePoint.Value <= 0
               && _target.Controller.Enabled.Value && _target.Controller.Post.Value == HumanCharacteristic.Post.None)
      {
        _target.Controller.WaitDestroy.Set(true);
        // A visible human gets a route to a destroy zone and keeps WaitDestroy set, so a later
        // tick reaches the first branch. A human off camera is switched to DestroyHumanBehaviour
        // at once.
        if (Controller.Camera.IsInView(_target.Controller.Position.Value))
          _target.Waypoint.Set(Controller.City.SpawnDestroyController.GetRouteToDestroyZone(_target));
        else
        {
          _target.BehaviourComponent.SetBehaviour(new DestroyHumanBehaviour(_target));
          return SetState(Behaviour.NodeState.Stopped);
        }
      }
      else
      {
        var nextConnection = _crossRoadBehaviour.GetNextConnection(_target.Controller.Position.Value);
        nextConnection.Connection.UseRoad();
        _target.Waypoint.Set(nextConnection.Connection.ToCrossRoad.GetWaypoint());
        if (nextConnection.Suspicion)
        {
          var info = new HumanEmotionInfo();
          info.GroupName = EmojiGroup;
          info.SpriteName = EmojiName;
          // Staff get OnTheRight and OnTheTop set to false; every other post gets true.
          info.OnTheRight = !(_target.Controller.Post.Value == HumanCharacteristic.Post.Staff);
          info.OnTheTop = !(_target.Controller.Post.Value == HumanCharacteristic.Post.Staff);
          HumanEmotionComponent emotionComponent = _target.GetComponent<HumanEmotionComponent>();
          // The emotion is shown with float.MaxValue as its duration, and HideEmotion is then
          // called with Delay.
          emotionComponent.ShowEmotion(info, float.MaxValue);
          emotionComponent.HideEmotion(Delay);
        }

        // Only unpurchased citizens pay the connection's weight. This feeds the LifePoint <= 0
        // check above on a later decision.
        if (!_target.Controller.Purchased.Value)
          _target.Controller.UpdateLifePoint(nextConnection.Connection.Weight);
      }
    }

    // Only the three destroy or funnel paths return Stopped earlier; every other path, including
    // no action at all, ends here with Succeed.
    return SetState(Behaviour.NodeState.Succeed);
  }

  protected override void OnStop()
  {
    if (_crossRoadBehaviour != null)
      _crossRoadBehaviour.StopSystem();
  }
}
