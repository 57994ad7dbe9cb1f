/*
 * Shows one buyable item in a shop list, with its name, price and icon, plus a lock overlay and a
 * non-interactive button while the item is locked. A locked item subscribes to its lock flag's
 * change, and UnlockItem removes that subscription as it reveals the item.
 */
using UnityEngine;
using UnityEngine.UI;

using InventorySystem.Models;

public class ItemsItemPresenter : UIButtonPresenter
{
    /// <summary>
    /// Format pattern whose single placeholder SetLockText fills.
    /// </summary>
    private const string _unlockText = "Need level {0}";

    [SerializeField]
    private GameObject _lockObject;
    [SerializeField]
    private GameObject _unlockObject;
    [SerializeField]
    private UILabelPresenter _itemName;
    [SerializeField]
    private UILabelPresenter _itemPrice;
    [SerializeField]
    private UILabelPresenter _lockText;
    [SerializeField]
    private Image _ripeItemImage;
    [SerializeField]
    private Image _lockRipeItemImage;

    private BuyableItem _item;
    public BuyableItem BuyableItem
    {
        get { return _item; } 
    }

    public void SetItemInfo(BuyableItem item)
    {
        _item = item;
        _itemName.SetText(_item.Type.Name, false);
        _itemPrice.SetText(Formating.MoneyToString(_item.Type.Price), false);

        _ripeItemImage.sprite = _item.Type.Icon;
        _lockRipeItemImage.sprite = _ripeItemImage.sprite;

        // Fetches the button lazily so that LockItem and UnlockItem can use it.
        _button = _button ?? GetComponent<Button>();

        if (_item.IsLocked.Value)
        {
            SetLockText(_item.Type.UnlockLevel.ToString());
            LockItem();
            // Any change of the flag unlocks the item; the handler does not read the new value.
            _item.IsLocked.Changed += UnlockItem;
        }
        else
        {
            _ripeItemImage.sprite = _item.Type.Icon;
            UnlockItem();
        }
    }

    public void SetLockText(string lockText)
    {
        string s = string.Format(_unlockText, lockText);
        _lockText.SetText(s, false);
    }

    public void LockItem()
    {
        _lockObject.gameObject.SetActive(true);
        _unlockObject.gameObject.SetActive(false);
        _button.interactable = false;
    }

    /// <summary>
    /// Detaches itself first, so later changes of the lock flag no longer reach this presenter.
    /// </summary>
    public void UnlockItem()
    {
        _item.IsLocked.Changed -= UnlockItem;

        _lockObject.gameObject.SetActive(false);
        _unlockObject.gameObject.SetActive(true);
        _button.interactable = true;
    }

    public void UpdatePrice(int price)
    {
        // Shows the plain number, while SetItemInfo shows the price through
        // Formating.MoneyToString.
        _itemPrice.SetText(price.ToString(), false);
    }
}
