/*
 * Drives a TutorialHumanInstantiator found in the behaviour context under InstantiatorKey. It sets
 * the instantiator's enabled flag, then either removes its human (Restore) or adds one of the
 * given state and type. The node fails when the instantiator is missing and otherwise succeeds at
 * once.
 */
using System;
using Behaviour;
using Core;
using Core.Data;
using UnityEngine;

[Serializable]
public class InstantiateHumanTask : TreeNode
{
	#region Public properties
	public HumanType HumanType;
	public HumanState HumanState;
	public string InstantiatorKey;

	public bool 	AddToContext;
	public string 	ContextKey;

	public bool 	Restore;
	public bool 	IsEnabled;
	#endregion

	public InstantiateHumanTask()
	{
	}
	
	#region Overrides

	protected override void OnStart()
	{
		TutorialHumanInstantiator tutorialHumanInstantiator = Context.Evaluate<TutorialHumanInstantiator>(InstantiatorKey);
		if (tutorialHumanInstantiator == null )
		{
			SetState(NodeState.Failed);
			return;
		}
		tutorialHumanInstantiator.isEnabled = IsEnabled;
		if (Restore)
		{
			tutorialHumanInstantiator.RemoveHuman();
		}
		else
		{
			tutorialHumanInstantiator.AddHuman(HumanState,HumanType);
			// The new human is published to the context only when AddToContext is set and
			// ContextKey is non-empty, so later nodes can read it by that key.
			if (AddToContext && !string.IsNullOrEmpty(ContextKey))
			{
				Context.Set(ContextKey, tutorialHumanInstantiator.InstantiatedHuman);
			}
		}
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
