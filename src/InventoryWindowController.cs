/*
 * Builds the inventory window in the constructor: it creates the hidden view, shows the user's
 * items, hooks the use panel's item-use event and reads the item owners from UIData. When an item
 * is used, the first owner that can take it receives it through RemoveAndUse. If that owner
 * already holds a usable item, a confirmation alert comes first.
 */
using System.Collections.Generic;
using GameConstants;
using InventorySystem.Models;

public class InventoryWindowController : BaseWindowController
{
    private InventoryWindowPresenter _inventoryWindowPresenter;
    private List<IItemOwner> _itemOwners;

    private IInventoryController _inventory;

    public InventoryWindowController(UIData data, WindowsPriority priority) : base(priority)
    {
        Init(data);
    }

    public void Init(UIData data)
    {
        _type = WindowType.InventoryWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();

        _inventoryWindowPresenter = _presenter as InventoryWindowPresenter;
        _inventoryWindowPresenter.Init();
        _inventory = Game.Controller.User.Inventory;
        _inventoryWindowPresenter.SetupOwnedItems(_inventory);

        // Removing before adding keeps a repeated Init from attaching the handler twice, so one
        // use request is handled once.
        _inventoryWindowPresenter.UsePanelPresenter.OnItemUseEvent -= HandleOnItemUseEvent;
        _inventoryWindowPresenter.UsePanelPresenter.OnItemUseEvent += HandleOnItemUseEvent;
        // Stays null if the value is not a List of IItemOwner, and then every use request is
        // ignored.
        _itemOwners = data.GetDataForKey("ItemOwners") as List<IItemOwner>;
    }

    public void ShowTab(ItemCategories type)
    {
        _inventoryWindowPresenter.OpenTab(type);
    }

    public void SetBuildingType(BuildingConstants.BuildingType type)
    {
        _inventoryWindowPresenter.SetBuildingType(type);
    }

    private void HandleOnItemUseEvent(IItemContainer itemContainer)
    {
        if(itemContainer == null || itemContainer.Item == null|| _itemOwners == null)
        {
            return;
        }
        
        // Owners are tried in list order, and the loop stops at the first one that passes the
        // checks: with owner A unable to take the type and owner B empty, the item goes to B.
        for (int i = 0; i < _itemOwners.Count; i++)
        {
            var itemOwner = _itemOwners[i];
            var current = itemOwner.Item;
            var inventoryItem = itemContainer.Item;

            if (!itemOwner.CanAssignItem(inventoryItem.Type)) continue;

            // An owner already holding a non-usable item of this same type is skipped.
            if (current != null && current.Type == inventoryItem.Type && !current.Usable) continue;

            // A count below one means there is none left to hand out.
            if (inventoryItem.Count.Value < 1) continue;

            // A usable item in place would be discarded, so the swap waits for the Yes callback;
            // the break still ends the search, so no other owner is tried even if the user
            // declines.
            if (itemOwner.Item != null && itemOwner.Item.Usable)
            {
                var title = "Warning";
                var content = "Replacing this item will discard the original item. Do you want to replace it?";

                var alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
                var type = BaseAlertController.AlertType.BtnNoYesRed;
                alert.ShowAlert(title, content, null, () => UseInventoryItem(inventoryItem, itemOwner), type);
            }
            else UseInventoryItem(inventoryItem, itemOwner);

            break;
        }
    }

    private void UseInventoryItem(InventorySystem.Models.Item inventoryItem, IItemOwner itemOwner)
    {
        // The owner receives what RemoveAndUse returns for the type, not the inventory entry
        // itself.
        var item = _inventory.RemoveAndUse(inventoryItem.Type);
        itemOwner.SetItem(item);
    }
}
