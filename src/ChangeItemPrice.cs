/*
 * Behaviour-tree node that sets the price of the buyable inventory item whose type Id equals
 * ItemKey, saving the old price in the game context under ItemContextKey, then passes the new
 * price to the equipment shop presenter when a collection window controller exists. All work
 * happens in OnStart, so Tick only reports the state chosen there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using Behaviour;
using InventorySystem.Models;

[System.Serializable]
public class ChangeItemPrice : TreeNode
{
	public string NotificationName;
	public string ItemKey;
	public string ItemContextKey;

	public int Price;
	public bool IsReadFromContext;

	protected override void OnStart()
	{
		if (IsReadFromContext)
		{
			// The same key later receives the old price, so reading from context swaps values:
			// with 100 stored and an item price of 50, the item ends at 100 and the context holds
			// 50.
			Price = Game.Controller.Context.Evaluate<int>(ItemContextKey);
		}

		var buyableItems = Game.Controller.User.Inventory.BuyableItems;

		SetState(NodeState.Running);
		SetItemPrice(buyableItems);

		var collWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow) as CollectionWindowController;
		if (collWindow == null)
		{
			return;
		}
		var  collWindowPresenter = collWindow.GetPresenter();
		var shopEquip = collWindowPresenter.GetItemsShopWindowsPresentersByType(ItemsShopWindowPresenter.eItemType.Equipment);
		shopEquip.SetItemPrice(ItemKey, Price);
	}

	private void SetItemPrice(IEnumerable<BuyableItem> buyableItems)
	{
		foreach (var item in buyableItems)
		{
			if (item.Type.Id.Equals(ItemKey))
			{
				var prevPrice = item.Type.Price;

				Game.Controller.Context.Set(ItemContextKey, prevPrice);
				item.Type.Price = Price;
				SetState(NodeState.Succeed);

				return;
			}
		}

		Debug.LogError("Item " + ItemKey + " could not be found!");
		SetState(NodeState.Failed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
