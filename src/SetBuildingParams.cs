/*
 * Behaviour-tree node that sets a building's price and, when positive, its unlock level. With
 * ReadFromContext, the values come from context keys formed from ContextKey plus a suffix, so
 * "shop" gives "shop_Price". With WriteTempToContext, the building's previous values are saved
 * under the same keys, so one node can store what another restores.
 */
using Behaviour;
using CoreEditor;
using System;
using UnityEngine;

[Serializable]
[Category("GameActions")]
public class SetBuildingParams : TreeNode
{
	public string BuildingKey;
	public int Price;
	public int UnlockLevel;
	public bool IsBought;
	public string ContextKey;
	public bool WriteTempToContext;
	public bool ReadFromContext;
	
	protected override void OnStart ()
	{
		if (ReadFromContext) {
			Price = Context.Evaluate<int>(ContextKey + "_Price");
			UnlockLevel = Context.Evaluate<int>(ContextKey + "_UnlockLevel");
			IsBought = Context.Evaluate<bool>(ContextKey + "_IsBought");
		}

		var building = Game.Controller.City.GetBuilding (BuildingKey);
		var prevBuildingPrice = building.InitialPrice;
		var prevBuildingLevel = building.UnlockLevel.Value;
		var prevIsBoughtState = building.IsBought.Value;

		building.SetPrice (Price);
		// ActualUpdatePrice keeps the price the building had before SetPrice.
		building.ActualUpdatePrice = prevBuildingPrice;
		if (UnlockLevel>0) {
			building.UnlockLevel.Set(UnlockLevel, false);
		}
		if (WriteTempToContext) {
			Context.Set(ContextKey + "_Price", prevBuildingPrice);
			Context.Set(ContextKey + "_UnlockLevel", prevBuildingLevel);
			Context.Set(ContextKey + "_IsBought", prevIsBoughtState);
		}
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick (float dt)
	{
		return State;
	}
}
