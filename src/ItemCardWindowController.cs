/*
 * Owns the item card window. Init creates the window view on the canvas, hides it and initializes
 * its presenter. The other methods forward item data and buy-button listeners to that presenter,
 * so Init must run before any of them.
 */
using System;
using InventorySystem.Models;

public class ItemCardWindowController : BaseWindowController
{
    private ItemCardWindowPresenter _itemCardWindowPresenter;

    public ItemCardWindowController (WindowsPriority priority) : base (priority)
    {
    }

    public override void Init ()
    {
        _type = WindowType.ItemCardWindow;
        _presenter = CreateWindowView (_canvas, _type);
        _presenter.Hide ();

        _itemCardWindowPresenter = _presenter as ItemCardWindowPresenter;
        _itemCardWindowPresenter.Init ();
    }

    public void UpdateItemData (ItemType itemData, bool needShowMarketPanel = true)
    {
        _itemCardWindowPresenter.UpdateData (itemData, needShowMarketPanel);
    }

    public void AddItemCardBuyButtonListener (Action<string> OnItemCardBuySuccess)
    {
        _itemCardWindowPresenter.AddItemCardBuyButtonListener (OnItemCardBuySuccess);
    }

    public void RemoveItemCardBuyButtonListener ()
    {
        _itemCardWindowPresenter.RemoveItemCardBuyButtonListener ();
    }
}
