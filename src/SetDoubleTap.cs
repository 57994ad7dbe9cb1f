/*
 * Enables or disables double tap for a set of item ids and can save the ids returned by the
 * interaction layer in the context. The ids come either from a string array in the context or from
 * InitialItems, with each item passed through Context.EvaluateKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Behaviour;
using Core.Data;

[Serializable]
public class SetDoubleTap : TreeNode
{
	#region Type.
	public enum ActionTypes : byte
	{
		Enable,
		Disable
	}
	#endregion

	#region Public properties

	public ActionTypes ActionType;
	
	public List<string> InitialItems;
	public bool WriteItemsToContext;
	public bool ReadItemsFromContext;
	public string ContextKey;
	
	#endregion
	
	#region Overrides
	
	protected override void OnStart()
	{
		var initialItems = ReadItemsFromContext ? Context.Evaluate<string[]>(ContextKey) : InitialItems.Select(i => Context.EvaluateKey(i)).ToArray();
		
		string[] result = null;
		
		if (ActionType == ActionTypes.Disable)
		{
			result = Game.Interaction.DisableDoubleTap(initialItems);
		}
		else if (ActionType == ActionTypes.Enable)
		{
			result = Game.Interaction.EnableDoubleTap(initialItems);
		}
		
		// The same ContextKey serves reading and writing, so a later node that reads from that key
		// gets the ids this call returned.
		if (WriteItemsToContext)
		{
			Context.Set(ContextKey, result);
		}
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
