/*
 * Drives a human's walk animation from its movement state. OnInit looks up the movement and
 * animation components by key. OnStart plays walking if the human is already moving or searching
 * for a path. Tick stays Running while movement is in progress. When movement ends it succeeds,
 * optionally turning the human to match the last target waypoint. OnStop applies that orientation
 * again and switches to the idle animation.
 */
using Behaviour;
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category("Human Behaviour")]
public class WalkTask : HumanTask
{
    [System.NonSerialized]
    HumanMovementComponent _movementComponent;
    [System.NonSerialized]
    HumanAnimationComponent _animationComponent;
    [SerializeField]
    string movementComponentKey = "HumanMovementComponent";
    [SerializeField]
    string animationComponentKey = "HumanAnimationComponent";

    public bool setOrientationOnFinish = false;

    protected override void OnInit()
    {
        base.OnInit();

        _movementComponent = Context.Evaluate<HumanMovementComponent>(movementComponentKey);
        _animationComponent = Context.Evaluate<HumanAnimationComponent>(animationComponentKey);
    }

    protected override void OnStart()
    {
        base.OnStart();
        
        if (_movementComponent.IsMoving.Value || _movementComponent.IsInPathSearching)
        {
            _animationComponent.PlayAnimation(GameConstants.Human.AnimationType.walking, true);    
        }
    }

	void TestCallback(string an)
	{
		Debug.Log ("Received animation " + an + " ended callback.");
	}

    public override NodeState Tick(float deltaTime)
    {
        if (_movementComponent.IsInProgress)
        {
            // Walking is replayed only when it is not among the current animations, so an ongoing
            // walk is not restarted every tick.
            if (!_animationComponent.ContainsAnimation(GameConstants.Human.AnimationType.walking))
            {
                _animationComponent.PlayAnimation(GameConstants.Human.AnimationType.walking, true);
            }
            
            return SetState(NodeState.Running);
        }
		else
        {
            UpdateOrientation();
            return SetState(NodeState.Succeed);    
        }
	}

    protected override void OnStop()
    {
        UpdateOrientation();

        if (_animationComponent != null)
        {
            _animationComponent.PlayAnimation(GameConstants.Human.AnimationType.idle, true);

        }
    }

    /// <summary>
    /// Does nothing unless setOrientationOnFinish is set. When there is a last target waypoint,
    /// that waypoint sets the human's orientation.
    /// </summary>
    void UpdateOrientation()
    {
        if (setOrientationOnFinish && _movementComponent != null)
        {
            var wp = _movementComponent.LastTargetWaypoint.Value;

            if (wp != null)
            {
                wp.SetHumanOrientation(_target);
            }
        }
    }
}
