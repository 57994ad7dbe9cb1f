/*
 * Seats a human at a desk waypoint. OnInit resolves the animation component and waypoint from the
 * context, and OnStart moves the human there, lets the waypoint's controller orient it and plays
 * one random non-looping animation. Tick succeeds at once without waiting for that animation.
 */
using System;
using Behaviour;
using CoreEditor;
using UnityEngine;

[Serializable]
[Category("Human Behaviour")]
public class SitByDeskTask : HumanTask
{
	public string waypointKey = "Waypoint";

	[SerializeField]
	private string animationComponentKey = "HumanAnimationComponent";

	[NonSerialized]
	private HumanAnimationComponent _animationComponent;

	[NonSerialized]
	private Waypoint _targetWaypoint;

	protected override void OnInit() {
		base.OnInit();
		_animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
		_targetWaypoint = Context.Evaluate<Waypoint>(waypointKey);
	}

	protected override void OnStart() {
		base.OnStart();
		_target.Controller.Position.Set(_targetWaypoint.gameObject.transform.position, false);
		_targetWaypoint.WaypointController.SetHumanOrientation(_target);

		GameConstants.Human.AnimationType animationType = GetRandomAnimation();
		_animationComponent.PlayAnimation(animationType, false);
	}

	public override NodeState Tick(float deltaTime)
	{
		return SetState(NodeState.Succeed);
	}

	private static GameConstants.Human.AnimationType GetRandomAnimation() {
		GameConstants.Human.AnimationType[] arr = GameConstants.Human.RadioStationAnimations;
		// The integer overload of Random.Range excludes its upper bound, so a three-item array
		// yields index 0, 1 or 2.
		int rnd = UnityEngine.Random.Range(0,arr.Length);
		return arr[rnd];
	}
}
