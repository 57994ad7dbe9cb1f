/*
 * Snapshots and replaces the state of one building. When both write keys are set, the building's
 * current state and type are serialized to strings and stored in the context. Strings under the
 * read keys are then deserialized and passed, with the building's existing stats data, to the
 * controller's Init, and the building's presenter is re-initialized from that controller. The node
 * fails when the building is missing or is not a BuildingController.
 */
using System;
using Behaviour;
using Content.Building;
using Core;
using Core.Data;
using Core.Serialization;

[Serializable]
[CoreEditor.Category("GameActions")]
public class SetBuildingStateTask : TreeNode
{
	
	#region Public properties

	public string 	ReadStateKey;
	public string 	ReadDataKey;
	public string 	WriteStateKey;
	public string 	WriteDataKey;
	public string 	BuildingKey;
	
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		ISerializer serializer = Serialization.Serializer;
		
		
		BuildingController boardingController 		= Game.Controller.City.GetBuilding(BuildingKey) as BuildingController;
		
		if (boardingController == null)
		{
			SetState(NodeState.Failed);
			return;
		}

		// Сохраняем состояние
		if(!string.IsNullOrEmpty(WriteStateKey)
		   && !string.IsNullOrEmpty(WriteDataKey))
		{
			// Saving needs both write keys; if either is empty, nothing is written and only the
			// read step runs.
			var state 		= boardingController.GetState();
			var type 		= boardingController.Type;
		
			string stateStr = serializer.SerializeToString(state);
			Context.Set(WriteStateKey, stateStr);
		
			string dataStr 	= serializer.SerializeToString(type);
			Context.Set(WriteDataKey, dataStr);
		}

		
		// Читаем сохраненное состояние
		BuildingState deserializedState 		= serializer.DeSerializeFromString<BuildingState>(Context.Evaluate<string>(ReadStateKey));
		BuildingType deserializedType 			= serializer.DeSerializeFromString<BuildingType>(Context.Evaluate<string>(ReadDataKey));
		
		var boardingStatsData = boardingController.GetStatsData();
		
		// When the read keys equal the write keys, one run saves the live state and type and feeds
		// the same values straight back into Init.
		boardingController.Init(deserializedState, deserializedType, boardingStatsData);
		
		BuildingPresenter boardingPresenter = MonoSingleton<ViewController>.Instance.CityPresenter.GetBuildingForID(BuildingKey);
		// The presenter is initialized after the controller so it is built from the restored
		// state.
		boardingPresenter.Init(boardingController);
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
