/*
 * Resets the user's planting from a serialized state in the context. When both write keys are set,
 * the current planting state and the plant static data are first saved as strings, and the static
 * data used for Init is read back from ReadDataKey. Otherwise the controller's current static data
 * is used. The planting state always comes from ReadStateKey.
 */
using System;
using Behaviour;
using Core;
using Core.Data;
using Core.Serialization;
using PlantsModels;
using UnityEngine;

[Serializable]
[CoreEditor.Category("GameActions")]
public class SetupPlainSrainState : TreeNode
{	
	#region Public properties

	public string 	ReadStateKey;
	public string 	ReadDataKey;
	public string 	WriteStateKey;
	public string 	WriteDataKey;
	
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		ISerializer serializer = Serialization.Serializer;
		
		PlantsStaticData data;
		// Сохраняем состояние
		if(!string.IsNullOrEmpty(WriteStateKey)
		   && !string.IsNullOrEmpty(WriteDataKey))
		{
			var state 		= Game.Controller.User.Planting.GetState();
			
			string stateStr = serializer.SerializeToString(state);
			Context.Set(WriteStateKey, stateStr);

			string dataStr = serializer.SerializeToString(Game.Controller.StaticData.Plants);
			Context.Set(WriteDataKey, dataStr);

			// In this branch the data is deserialized from ReadDataKey, not WriteDataKey; with
			// equal keys it is a copy of the data just saved.
			data = serializer.DeSerializeFromString<PlantsStaticData>(Context.Evaluate<string>(ReadDataKey));
		}
		else
		{
			data = Game.Controller.StaticData.Plants;
		}

		UserPlantingState deserializedState = serializer.DeSerializeFromString<UserPlantingState>(Context.Evaluate<string>(ReadStateKey));

		Game.Controller.User.Planting.Init(deserializedState, data);
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
