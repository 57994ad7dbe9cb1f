/*
 * A condition node that succeeds while the queue component found under queueComponentKey is not
 * full, and fails otherwise.
 */
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour/Trading")]
public class QueueHasPlaceTask : Behaviour.TreeNode
{
    [System.NonSerialized]
    QueueComponent _queueComponent;

    public string queueComponentKey = "BuildingQueueComponent";

	protected override void OnInit ()
	{
		base.OnInit ();

        _queueComponent = Context.Evaluate<QueueComponent> (queueComponentKey);
	}

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        if (_queueComponent == null)
        {
            // A missing component is logged as an error, while a full queue fails without logging,
            // so the two cases can be told apart in the console.
            Debug.LogError("QueueHasPlaceTask: QueueComponent is null");
            return SetState(Behaviour.NodeState.Failed);
        }
        
        if(_queueComponent.Controller.IsFull == false)
        {
            return SetState(Behaviour.NodeState.Succeed);
        }
        return SetState(Behaviour.NodeState.Failed);
    }
}
