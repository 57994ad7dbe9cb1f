/*
 * Builds one tab of a shop window. It filters the user's buyable items down to the kind chosen in
 * the inspector, sorts them by unlock level, sizes a scroll view to match, and fills one item
 * presenter per item. It also shows an unlocked/total counter. Clicks on item presenters are
 * routed to OnClick, which posts an item-info notification for unlocked items only. Init and
 * DeInit pair the level-change and button subscriptions, and a level change refreshes the lock
 * states and the counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameConstants;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;
using InventorySystem.Models;

public class ItemsShopWindowPresenter : UIDataViewPresenter
{
    public enum eItemType
    {
        Items,
        Outfits,
        Equipment
    }

    [SerializeField] private eItemType _itemsType;
    [SerializeField] private UILabelPresenter _counters;
    /// <summary>
    /// Grows and shrinks through the scroll view callbacks; UpdateWindowData indexes it in step
    /// with _filteredItem, so it must hold at least as many entries as there are filtered items.
    /// </summary>
    [SerializeField] private List<ItemsItemPresenter> _itemsItemPresenter;
    [SerializeField] private CustomUiScrollView _customUiScrollView;

    /// <summary>
    /// Cached filter result; while it holds any items, SetItemsItemShop skips refiltering and only
    /// redraws.
    /// </summary>
    private List<BuyableItem> _filteredItem;


    public eItemType ItemsType { get { return _itemsType; } }


    public override void Init()
    {
        Game.Controller.User.Experience.LevelChanged += UserExperience_LevelChanged;
        SubscribeButtons();
    }

    public void DeInit()
    {
        Game.Controller.User.Experience.LevelChanged -= UserExperience_LevelChanged;

        UnSubscribeButtons();
    }

    protected override void OnUpdateState()
    {
        var inventory = Game.Controller.User.Inventory.BuyableItems;
        SetItemsItemShop(inventory);
    }

    public void SetItemsItemShop(IEnumerable<BuyableItem> inventory)
    {
        // Filtering and scroll resizing run only when the cache is null or empty, so later calls
        // ignore the passed inventory and redraw from the cached list.
        if (_filteredItem == null || _filteredItem != null && _filteredItem.Count == 0)
        {
            List<BuyableItem> inventoryList = inventory.ToList();
            List<BuyableItem> itemsItemList = new List<BuyableItem>();

            for (int i = 0; i < inventoryList.Count; i++)
            {
                BuyableItem item = inventoryList[i];
                var itemAssignment = item.Type.Assignment;

                // Items and Outfits both need a human target and differ only in the hand or
                // clothes flag; Equipment admits anything assigned to a building.
                switch (_itemsType)
                {
                    case eItemType.Items:
                        if (itemAssignment.TargetType == Items.Assignment.Human && itemAssignment.CanAssignToHumanHand)
                        {
                            itemsItemList.Add(item);
                        }
                        break;
                    case eItemType.Outfits:
                        if (itemAssignment.TargetType == Items.Assignment.Human && itemAssignment.CanAssignToHumanClothes)
                        {
                            itemsItemList.Add(item);
                        }
                        break;
                    case eItemType.Equipment:
                        if (itemAssignment.TargetType == Items.Assignment.Building)
                        {
                            itemsItemList.Add(item);
                        }
                        break;
                }
            }
			// Ascending by unlock level, so levels 5, 1, 3 become 1, 3, 5; List.Sort is not
			// stable, so items sharing a level have no fixed order.
			itemsItemList.Sort((x, y) =>
			{
				if (x.Type.UnlockLevel == y.Type.UnlockLevel)
				{
					return 0;
				}
				else if (x.Type.UnlockLevel < y.Type.UnlockLevel)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			});
			_filteredItem = itemsItemList;
			UpdateScrollItems(_filteredItem.Count);
        }

		UpdateWindowData();
    }

    public void SubscribeButtons()
    {
        for (int i = 0; i < _itemsItemPresenter.Count; i++)
        {
            _itemsItemPresenter[i].Command().Clicked += this.OnClick;
        }
    }

    public void UnSubscribeButtons()
    {
        for (int i = 0; i < _itemsItemPresenter.Count; i++)
        {
            _itemsItemPresenter[i].Command().Clicked -= this.OnClick;
        }
    }

    private void OnClick(ViewPresenter button)
    {
        var _ItemsItemPresenter = (ItemsItemPresenter)button;
        var itemType = _ItemsItemPresenter.BuyableItem;

        // A click on a locked item does nothing.
        if (itemType.IsLocked.Value == true)
        {
            return;
        }

        // The item's type travels as the notification payload, with an empty hashtable of extra
        // data.
        Notification notification = new Notification(itemType.Type, new Hashtable());
        NotificationCenter.Instance.PostNotification("HandleItemInfoShouldBeOpenedNotification", notification);
    }
    
	private void UpdateWindowData()
	{
		// A null cache yields zero, so the counter reads 0/0 and no presenter is touched.
		int itemsCount = _filteredItem != null ? _filteredItem.Count : 0;

		int unlockedItems = 0;

		for (int i = 0; i < itemsCount; i++)
		{
			BuyableItem buyableItem = _filteredItem[i];
            _itemsItemPresenter[i].gameObject.SetActive(true);

            _itemsItemPresenter[i].SetItemInfo(buyableItem);

			if (buyableItem.IsLocked.Value == false)
			{
				unlockedItems++;
			}
		}

		// For example, 3 unlocked out of 5 filtered items shows 3/5.
		_counters.SetText(string.Format("{0}/{1}", unlockedItems, itemsCount), false);
	}

    void UserExperience_LevelChanged(int value)
    {
        // Marks the view as changed and also redraws at once, so lock states and the counter
        // reflect the new level.
        SetChanged();

		UpdateWindowData();
    }

    private void OnAddScrollItem(GameObject addedGO)
    {
        var itemsItem = addedGO.GetComponent<ItemsItemPresenter>();
        if(itemsItem != null)
        {
            // Removing first keeps a reused element from getting a second handler, since removing
            // an absent handler does nothing.
            itemsItem.Command().Clicked -= this.OnClick;
            itemsItem.Command().Clicked += this.OnClick;

            _itemsItemPresenter.Add(itemsItem);
        }
    }

    private void OnRemoveScrollItem(GameObject removedGO)
    {
        var itemsItem = removedGO.GetComponent<ItemsItemPresenter>();
        if(itemsItem != null)
        {
            itemsItem.Command().Clicked -= this.OnClick;

            _itemsItemPresenter.Remove(itemsItem);
        }
    }

    public void UpdateScrollItems(int itemsCount)
    {
        if(_itemsItemPresenter == null)
        {
            _itemsItemPresenter = new List<ItemsItemPresenter>();
        }

        if(_customUiScrollView == null)
        {
            // Falls back to a child scroll view, inactive ones included, when none was assigned in
            // the inspector.
            _customUiScrollView = gameObject.GetComponentInChildren<CustomUiScrollView>(true);
        }

        _customUiScrollView.SetElementCount(itemsCount);
        // The callbacks keep _itemsItemPresenter and the click subscriptions in step with the
        // elements the scroll view adds or removes.
        _customUiScrollView.CreateAllElements(true, OnAddScrollItem, OnRemoveScrollItem);
    }

    private void Start()
    {
        AddInteractiveUIComponent();
    }

    private void AddInteractiveUIComponent()
    {
        foreach (ItemsItemPresenter item in _itemsItemPresenter)
        {
            // One existing component on any presenter ends the whole loop, which treats the setup
            // as already done.
            if (item.gameObject.GetComponent<InteractionUiComponent>() != null)
            {
                return;
            }

            InteractionUiComponent interactionUiComponent = item.gameObject.AddComponent<InteractionUiComponent>();
            interactionUiComponent.Id = "shop_item_button_" + item.BuyableItem.Type.Id;
            interactionUiComponent.SetInteractionItems(new Image[] { item.GetButton().image });
            interactionUiComponent.IsRegister = true;
        }
    }

    public void SetItemPrice(string itemId, int price)
    {
        foreach (ItemsItemPresenter item in _itemsItemPresenter)
        {
            // Every presenter whose item id matches is updated; an unknown id changes nothing.
            if (item.BuyableItem.Type.Id.Equals(itemId))
            {
                item.UpdatePrice(price);
            }
        }
    }
}
