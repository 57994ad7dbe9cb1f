/*
 * Shows a blackout overlay and keeps running for Time seconds. The overlay is either focused on a
 * target from the context with an offset and radius, or covers the whole screen. OnStart sets
 * Failed first, so an early return leaves the node failed. Tick adds elapsed time and, once it
 * passes Time, can hide the blackout and clear its context entry before succeeding.
 */
using System;
using Behaviour;
using Core.Data;
using UnityEngine;

/// <summary>
/// Показывает затемнение
/// </summary>
[Serializable]
[CoreEditor.Category("Hints")]
public class ShowBlackout : TreeNode
{	
	#region Public properties
	public 		float 		Time;
	public 		string 		TargetObjectKey;
	public 		Vector2 	OffSet;
	public 		float 		Radius;
	public 		bool 		HideOnFinish;
	#endregion
	
	#region Private fields

	/// <summary>
	/// Elapsed seconds, reset in OnStart so a restarted node counts from zero.
	/// </summary>
	private 	float 					_currTime;
	
	[NonSerialized]
	private 	BlackoutController 		_blackoutController;

	#endregion
	
	public ShowBlackout()
	{
		_currTime = 0f;
	}
	
	#region Overrides

	protected override void OnStart()
	{
		_currTime = 0f;
		SetState(NodeState.Failed);

		_blackoutController = BlackoutController.Current;

		if (!string.IsNullOrEmpty(TargetObjectKey))
		{
			var targetObject = Context.Evaluate<Transform>(TargetObjectKey);
			var currenTransform = targetObject.transform;

			if (currenTransform == null)
			{
				return;
			}

			_blackoutController.ShowBlackout();
			// UI targets are passed as RectTransform, other objects by world position.
			if (currenTransform.transform is RectTransform)
			{
				_blackoutController.SetTargetPos(currenTransform.transform as RectTransform, OffSet);
			}
			else
			{
				_blackoutController.SetTargetPos(currenTransform.transform.position, OffSet);
			}

			_blackoutController.SetBlackoutRadius(Radius);
		}
		else
		{
			_blackoutController.ShowBlackout();
			_blackoutController.SetTotalBlackout();
		}
		
		// A Time of zero or less leaves the blackout shown and finishes at once, so HideOnFinish
		// has no effect then.
		if (Time <= 0f)
		{
			SetState(NodeState.Succeed);
			return;
		}
		
		SetState(NodeState.Running);
	}

	public override NodeState Tick(float dt)
	{
			_currTime += dt;
			
			// The check is strict: with Time 2 and ticks of 0.5, the fourth tick reaches exactly
			// 2.0 and keeps running, and the fifth (2.5) finishes.
			if (_currTime > Time && State == NodeState.Running)
			{
				if (HideOnFinish)
				{
					_blackoutController.HideBlackout();
					Context.Set(typeof(BlackoutController).ToString(), null);
				}
				return SetState(NodeState.Succeed);
			}
		
		return State;
	}

	#endregion
}
