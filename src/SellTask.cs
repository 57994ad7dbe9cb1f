/*
 * A human task that starts the selling animation when it begins and succeeds on its first tick,
 * leaving that animation playing.
 */
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour")]
public class SellTask : HumanTask
{
	[System.NonSerialized]
	HumanAnimationComponent _animationComponent;

	protected override void OnStart ()
	{
		base.OnStart ();
		_animationComponent = Context.Evaluate<HumanAnimationComponent>("HumanAnimationComponent");
        _animationComponent.PlayAnimation(GameConstants.Human.AnimationType.selling, true);
	}

	public override Behaviour.NodeState Tick (float deltaTime)
	{
		return SetState(Behaviour.NodeState.Succeed);
	}
}
