/*
 * Human behaviour node that resolves an animation component from the context by a configurable key
 * in OnInit. When the node starts, it plays the buying animation with the second argument true. It
 * reports success on its first tick, so the node finishes without waiting for the animation.
 */
using System;
using UnityEngine;

[Serializable]
[CoreEditor.Category("Human Behaviour")]
public class BuyTask : HumanTask
{
    [NonSerialized] private HumanAnimationComponent _animationComponent;

    [SerializeField]
    private string animationComponentKey = "HumanAnimationComponent";

    public BuyTask()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        _animationComponent =
            Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
    }

    protected override void OnStart()
    {
        base.OnStart();
        _animationComponent.PlayAnimation(GameConstants.Human.AnimationType.bying, true);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return SetState(Behaviour.NodeState.Succeed);
    }
}
