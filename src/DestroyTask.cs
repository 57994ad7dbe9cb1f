/*
 * Behaviour-tree leaf that removes a human from play: it refuses purchased celebrities, then hides
 * any emotion, moves the human to POOL_POSITION, clears its waypoint and movement, and hands the
 * presenter to the pool presenter.
 */
using System;
using Behaviour;
using CoreEditor;
using UnityEngine;

[Serializable, Category("Human Behaviour")]
public class DestroyTask : HumanTask
{
	public bool ReallyDestroy;

	public DestroyTask()
	{
	}

	public override NodeState Tick(float deltaTime)
	{
		Vector3 POOL_POSITION = new Vector3(400f, 333f, 0f);
		var humanPresenter = Context.Evaluate<HumanPresenter>("HumanPresenter");

		// Both conditions must hold to fail, so a purchased non-celebrity or an unpurchased
		// celebrity is still deactivated.
		if (humanPresenter.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity && humanPresenter.Controller.Purchased.Value)
		{
			Debug.LogError("[DestroyTask] Trying destroy purchased human!");
			return SetState(NodeState.Failed);
		}

		var emotion = humanPresenter.GetComponent<HumanEmotionComponent>();
		if (emotion != null)
		{
			emotion.HideEmotion();
		}

		humanPresenter.Controller.Position.Set(POOL_POSITION);
		humanPresenter.Waypoint.Set(null);
		humanPresenter.HumanMovementComponent.StopMove();
		humanPresenter.Controller.WaitDestroy.Set(false, false);

		MonoSingleton<ViewController>.Instance.HumanPoolPresenter.DeactivateHuman(humanPresenter, ReallyDestroy);
		return SetState(NodeState.Succeed);
	}
}
