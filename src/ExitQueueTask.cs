/*
 * Takes the target human out of a queue found in the tree's context. OnInit resolves the queue
 * component by key, and Tick removes the human and succeeds, or fails if the key resolved nothing.
 * OnStop removes the human only while the reference is still set.
 */
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour/Trading")]
public class ExitQueueTask : HumanTask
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
            return SetState(Behaviour.NodeState.Failed);
        }

        _queueComponent.Controller.TryRemoveFromQueue(_target.Controller);
        // Clearing the reference stops OnStop from removing the human a second time, and makes any
        // later Tick fail until OnInit runs again.
        _queueComponent = null;

        return SetState(Behaviour.NodeState.Succeed);
    }

    protected override void OnStop()
    {
        // if have task was cancelled break queueu
        if (_queueComponent != null)
        {
            _queueComponent.Controller.TryRemoveFromQueue(_target.Controller);
        }
    }
}
