/*
 * Updates the game's plant static data from Data. When PlantsDataKey is non-empty, Data is first
 * replaced with one deserialized from the string the resource manager returns for that key.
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
public class SetupPlantsStaticData : TreeNode
{
	#region Public properties

	public 				bool 				IsNeedLoadPlants;
	public 				string 				PlantsDataKey;

	/// <summary>
	/// Data is not serialized; with an empty PlantsDataKey, Update receives whatever was assigned
	/// in code, or null.
	/// </summary>
	[NonSerialized]
	public PlantsStaticData Data;
	
	#endregion
	
	#region Overrides

	protected override void OnStart()
	{
		if (!string.IsNullOrEmpty(PlantsDataKey))
		{
			IResourceManager resourceManager = AppResources.Instance.ResourceManager;
			ISerializer serializer = Serialization.Serializer;

			Data = serializer.DeSerializeFromString<PlantsStaticData>(resourceManager.Evaluate<string>(PlantsDataKey));
		}
		
		Game.Controller.StaticData.Plants.Update(Data);
		
				
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
