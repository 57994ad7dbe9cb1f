/*
 * Makes a policeman walk after a target so that, when the chase time runs out, the gap between
 * them is close to a preset distance. That distance is ChaseSuccessDistance when the chase is
 * meant to succeed, and ChaseFailedDistance otherwise. OnInit reads both presenters, the duration
 * and the outcome flag from Context. OnStart aims the policeman at the target's current position
 * and sets its speed. Tick recomputes the speed every _speedUpateFrequency seconds and re-aims
 * whenever the policeman reaches the old point. The movement component is flagged high priority
 * during the chase, and its speed is restored in OnStop.
 */
using System;
using CoreEditor;
using static GameConstants.Human;
using GameRolesBehaviourSystem;
using static Game;
using PathfindingSystem;
using UnityEngine;

[System.Serializable, Category("Human Behaviour/Recon")]
public class PolicemanChaseTask : HumanTask
{
  public float ChaseSuccessDistance = 1f;
  public float ChaseFailedDistance = 7f;
  [NonSerialized] private HumanPresenter _presenter;
  [NonSerialized] private HumanAnimationComponent _animationComponent;
  [NonSerialized] private HumanMovementComponent _movementComponent;
  [SerializeField] private string targetPresenterKey = "TargetPresenter";
  [SerializeField] private string humanPresenterKey = "HumanPresenter";
  [SerializeField] private string animationComponentKey = "HumanAnimationComponent";
  private float _duration;
  private float _passedTime;
  private float _startDistance;
  private float _targetDistance;
  private float _initialSpeed;
  private float _speedUpdateTimer;
  /// <summary>
  /// Seconds between speed recalculations in Tick.
  /// </summary>
  private float _speedUpateFrequency = 2f;

  protected override void OnInit()
  {
    base.OnInit();
    // _target is overwritten with the chased human, so in this task _target is the one being
    // chased and _presenter is the policeman.
    _target = Context.Evaluate<HumanPresenter>(targetPresenterKey);
    _presenter = Context.Evaluate<HumanPresenter>(humanPresenterKey);
    _animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
    _duration = Context.Evaluate<float>("PolicemanChaseDuration");
    // The clamp to at least 1 keeps the first UpdateSpeed call from dividing by zero or by a
    // negative time.
    _duration = Mathf.Max(_duration, 1);
    var isSuccessfull = Context.Evaluate<bool>("PolicemanChaseSuccessfull");
    _targetDistance = isSuccessfull ? ChaseSuccessDistance : ChaseFailedDistance;
    _movementComponent = _presenter.HumanMovementComponent;
  }

  protected override void OnStart()
  {
    base.OnStart();

    _animationComponent.PlayAnimation(AnimationType.walking, true);

    _passedTime = 0;

    _movementComponent.HighPriority = true;
    
    _startDistance = Vector3.Distance(_target.transform.position, _presenter.transform.position);
    _presenter.Waypoint.Set(new ExactPositionWaypointController(Controller.City.CityPathfindingSystem, _target.transform.position));
    _initialSpeed = _movementComponent.Speed;
    UpdateSpeed(_startDistance, _duration);
  }

  private void UpdateSpeed(float currentDistance, float timeLeft)
  {
    // Speed equals the target's speed plus the excess gap spread over the time left. For example,
    // with a target speed of 2, a gap of 10, a wanted gap of 1 and 5 seconds left, the speed is 2
    // + 9/5 = 3.8. A gap already below the wanted one gives a speed lower than the target's.
    _movementComponent.Speed = _target.HumanMovementComponent.Speed + ((currentDistance - _targetDistance) / timeLeft);
  }

  public override Behaviour.NodeState Tick(float deltaTime)
  {
    _passedTime += deltaTime;
    _speedUpdateTimer += deltaTime;
    
    // This check runs before any speed update, so the time left passed to UpdateSpeed below is
    // always positive.
    if (_passedTime >= _duration)
    {
      _movementComponent.HighPriority = false;
      return SetState(Behaviour.NodeState.Succeed);
    }
    if (_speedUpdateTimer >= _speedUpateFrequency)
    {
      _speedUpdateTimer = 0;
      UpdateSpeed(Vector3.Distance(_target.transform.position, _presenter.transform.position),  _duration - _passedTime);
    }
    // The waypoint is fixed at the target's position from when it was set. Only when the policeman
    // is within about 0.71 units of it (squared distance 0.5) is it moved to where the target is
    // now.
    if ((_presenter.Waypoint.Value.CenterPosition - _presenter.Controller.Position.Value).sqrMagnitude < 0.5f)
      _presenter.Waypoint.Set(new ExactPositionWaypointController(Controller.City.CityPathfindingSystem, _target.transform.position));
    return SetState(Behaviour.NodeState.Running);
  }

  protected override void OnStop()
  {
    // Only a chase stopped while still Running copies the target's orientation; a chase that ended
    // with Succeed leaves it unchanged.
    if (State == Behaviour.NodeState.Running)
      UpdateOrientation();

    if (_animationComponent != null)
      _animationComponent.PlayAnimation(AnimationType.idle, true);

    _movementComponent.HighPriority = false;
    _movementComponent.Speed = _initialSpeed;
  }

  private void UpdateOrientation()
  {
    _presenter.Orientation.Set(_target.Orientation.Value);
  }
}
