/*
 * Starts a trade for the target human once it has stopped moving. The task then stays Running
 * until the trade controller reports that trade as finished, and then it succeeds. OnStart resets
 * both flags for each run. The finish handler is subscribed when the trade starts. It is removed
 * either on success or in OnStop. Silent finishes are ignored, so a trade that ends silently keeps
 * the task Running until it is stopped.
 */
using Behaviour;
using UnityEngine;
using System;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour/Trading")]
public class StartTradingTask : HumanTask
{
	[System.NonSerialized]
	TradeController _tradeController;
    public string tradeControllerKey = "TradeController";

    public TradeController.TradingTypes TradingType = TradeController.TradingTypes.Auto;
	bool _tradeInProgress;
	bool _tradeFinished;
	
	protected override void OnInit()
	{
		base.OnInit ();

		_tradeController = Context.Evaluate<TradeController> (tradeControllerKey);
	}

    protected override void OnStart()
    {
        base.OnStart();
        _tradeInProgress = false;
        _tradeFinished = false;
    }

	public override NodeState Tick (float deltaTime)
	{
		if (_tradeController == null) {
			Debug.LogError ("StartTradingTask: _tradeController is null");
			return SetState(Behaviour.NodeState.Failed);
		}

		// While the human is still moving, the task falls through to Running. _tradeInProgress
		// ensures StartTrading is called only once per run.
		if (!_tradeInProgress && !_target.HumanMovementComponent.IsMoving.Value)
		{
			// start trading
			_tradeController.OnTradeFinished += TradeController_OnTradeFinished;
			_tradeController.StartTrading(_target.Controller, TradingType, false);
			_tradeInProgress = true;
            return SetState(Behaviour.NodeState.Running);
		}
		else if (_tradeFinished)
		{
			_tradeController.OnTradeFinished -= TradeController_OnTradeFinished;
			return SetState(Behaviour.NodeState.Succeed);
		}
        else
        {
			return SetState(Behaviour.NodeState.Running);
        }
	}

	/// <summary>
	/// Raised by the trade controller. It sets _tradeFinished, which the next Tick turns into
	/// Succeed.
	/// </summary>
	void TradeController_OnTradeFinished (IHuman human, TradeResults result, bool silent)
    {
        if (silent)
        {
            return;
        }

		// Only a finish for this task's own target ends the wait.
		if (human == _target.Controller) {
			_tradeFinished = true;
		}
    }

    protected override void OnStop()
    {
        if (_tradeController != null)
		{
			_tradeController.OnTradeFinished -= TradeController_OnTradeFinished;
		}
    }
}
