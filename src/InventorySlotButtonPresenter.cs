/*
 * Shows one inventory slot as a button that displays an item's icon, rarity markers and stack
 * count, and acts as the drag source for that item. SetItem moves the count subscription from the
 * old item to the new one. It also switches the drag controller between keeping and clearing its
 * object when a drag ends. The drag controller calls back through GetAvatar, GetViewRect and
 * OnAvatarReturned to get the dragged image and the slot's on-screen rectangle, and to hide the
 * image again.
 */
using System;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlotButtonPresenter : UIButtonPresenter, IItemContainer, IAvatarOwner
{
    private const int kMaxStoredCount = 999;
    [SerializeField]
    private Image _itemImage;
    [SerializeField]
	private GameObject _avatar;
    [SerializeField]
    private Image _counterBack;
    [SerializeField]
    private GameObject _rarityIcon;
    [SerializeField]
    private GameObject _specialIcon;
    [SerializeField]
    private Text _counterLabel;

	private Item _item;
	private bool _selfSelected;
    private DragObjectController _dragObj;

	[SerializeField]
	private Color _baseColor = new Color(0.30f, 0.61f, 0.85f, 1f);
	[SerializeField]
	private Color _selectedColor = new Color(0.19f, 0.19f, 0.19f, 1f);

    /// <summary>
    /// Looks up the drag controller on the same object on first use and caches it, so Awake and
    /// SetItem can use it in either order.
    /// </summary>
    private DragObjectController DragObject {
        get {
            if (_dragObj == null) {
                _dragObj = GetComponent<DragObjectController>();
            }
            return _dragObj;
        }
    }

	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClicked);
        // Registers this slot with the drag controller as both avatar owner and object owner
        // before any item is set.
        DragObject.SetAvatarOwner(this, true);
        DragObject.ObjectOwner = this;
	}

	public void SetSelected(bool isSelected)
	{
		GetComponent<Image>().color = isSelected ? _selectedColor : _baseColor;
	}

	public void SetAvatar(GameObject avatar)
	{
		_avatar = avatar;
	}

    public void SetItem(Item item)
	{
	    // Detaches from the previous item first, so a count change on an item that has left this
	    // slot no longer rewrites this slot's label.
	    if (_item != null) {
	        _item.Count.Changed -= UpdateVisualCounter;
	    }

        _item = item;

		if(_item != null)
		{
            _item.Count.Changed += UpdateVisualCounter;

            // Special and rare items each get their own marker; any other rarity shows neither.
            _specialIcon.SetActive(_item.Type.Rarity == GameConstants.Rarity.Special);
            _rarityIcon.SetActive(_item.Type.Rarity == GameConstants.Rarity.Rare);
            _itemImage.enabled = true;

            _itemImage.sprite = _item.Type.Icon;
            // A filled slot keeps its object after a drag ends; the empty branch below passes true
            // instead.
            DragObject.ClearOnDragEnd(false);

		    DragObject.SetAvatarOwner(this, true);
		    DragObject.ObjectOwner = this;
		}
		else
		{
            _specialIcon.SetActive(false);
            _rarityIcon.SetActive(false);
            _itemImage.enabled = false;

            DragObject.ClearOnDragEnd(true);
		}

	    // Runs in both branches, so clearing the slot also hides the counter.
	    UpdateVisualCounter();
	}

    private void UpdateVisualCounter() {
        // The counter appears only for stacks of two or more: a count of 1 hides it, while a count
        // of 12 shows "12".
        if (_item != null && _item.Count.Value > 1) {
            _counterBack.enabled = true;
            _counterLabel.enabled = true;
            _counterLabel.text = string.Format("{0}", _item.Count.Value);
        } else {
            _counterBack.enabled = false;
            _counterLabel.enabled = false;
        }
    }

	public Item Item
	{
		get {
			return _item;
		}
	}

	public GameObject GetAvatar()
	{
        _avatar.SetActive(true);
		_avatar.GetComponent<Image>().sprite = _itemImage.sprite;
		// Moving the avatar to the last sibling makes Unity UI draw it above the other children of
		// its parent.
		_avatar.transform.SetAsLastSibling();
		return _avatar;
	}

    /// <summary>
    /// Builds the slot's screen-space rectangle. The size is the layout size times the main canvas
    /// scale factor, and the center is the UI camera's projection of the slot's world position; a
    /// 64x64 slot on a canvas scaled 1.5 gives a 96x96 rectangle.
    /// </summary>
    public Rect GetViewRect() {
        var pos = MonoSingleton<InputSystem.InputManager>.Instance.UICamera.WorldToScreenPoint(ViewBounds.position);
        var mainCanvas = CanvasFinder.GetMainCanvas();
        var rect = ViewBounds.rect;
        rect.size = rect.size * mainCanvas.scaleFactor;
        rect.center = new Vector2(pos.x, pos.y);
        return rect;
    }

    public void OnAvatarReturned() {
        _avatar.SetActive(false);
        if (_selfSelected) {
            OnSelected();
        }
        // The flag is cleared on every return, so a pending selection fires at most once.
        _selfSelected = false;
    }
}
