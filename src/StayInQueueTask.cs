/*
 * Puts the target human in a queue and waits until it reaches the front. The first Tick reserves a
 * slot and subscribes to the token's state changes. Later ticks return Running until the handler
 * marks the human first in line (Succeed) or sees the ticket drop to None (Failed). OnStart resets
 * the flags so the task can run again. The first-in-queue check comes before the cancelled check.
 * OnStop unsubscribes if a token is still held. A failed reservation ends the task at once.
 */
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour/Trading")]
public class StayInQueueTask : HumanTask
{
	[System.NonSerialized]
	QueueComponent _queueComponent;

	[System.NonSerialized]
    bool _stayingInQueue;

	[System.NonSerialized]
	bool _firstInQueue;

	[System.NonSerialized]
	bool _cancelled;

	[System.NonSerialized]
	LiveQueueController<IHuman>.QueueToken _inQueueHandler;


    public string queueComponentKey = "BuildingQueueComponent";
	protected override void OnInit ()
	{
		base.OnInit ();
        _queueComponent = Context.Evaluate<QueueComponent> (queueComponentKey);
	}

	protected override void OnStart ()
	{
		base.OnStart ();

        _stayingInQueue = false;
        _firstInQueue = false;
		_cancelled = false;
	}

	public override Behaviour.NodeState Tick (float deltaTime)
	{
		if (_queueComponent == null) {
			Debug.LogError ("StayInQueueTask: _queueComponent is null");
			return SetState (Behaviour.NodeState.Failed);
		}
        
        if (_stayingInQueue == false)
        {
            // A null token means the queue gave no slot, and the task fails without waiting.
            _inQueueHandler = _queueComponent.Controller.TryReserveSlot(_target.Controller, -1);
            
            if (_inQueueHandler == null)
            {
                return SetState(Behaviour.NodeState.Failed);
            }

            _inQueueHandler.OnStateChanged += QueueSlotHandler_OnStateChanged;
            _stayingInQueue = true;
            // A human placed straight at the front succeeds on the next tick, without waiting for
            // a state change.
            _firstInQueue = _inQueueHandler.Position == 0;
            return SetState(Behaviour.NodeState.Running);
        }
        else if (_firstInQueue)
        {
            return SetState(Behaviour.NodeState.Succeed);
        }
        else if (_cancelled)
        {
            return SetState (Behaviour.NodeState.Failed);
        }
        else
        {
            return SetState (Behaviour.NodeState.Running);
        }
	}

	void QueueSlotHandler_OnStateChanged (LiveQueueController<IHuman>.QueueToken handler)
	{
		// A None state means the ticket was dropped. The token is cleared so OnStop skips it, and
		// the next Tick fails.
		if (handler.State == LiveQueueController<IHuman>.QueueTicketStates.None)
		{
			// task failed
			_inQueueHandler.OnStateChanged -= QueueSlotHandler_OnStateChanged;
			_inQueueHandler = null;
			_cancelled = true;
		}
		else if (handler.Position == 0) {
			_inQueueHandler.OnStateChanged -= QueueSlotHandler_OnStateChanged;

			_firstInQueue = true;
		}
	}

    protected override void OnStop()
    {
        if (_inQueueHandler != null)
        {
            _inQueueHandler.OnStateChanged -= QueueSlotHandler_OnStateChanged;
        }
    }
}
