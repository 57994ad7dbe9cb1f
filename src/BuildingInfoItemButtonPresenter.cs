/*
 * Drives one building item slot. It shows either the applied item's icon with a time-to-live
 * progress bar and a remaining-time label, or empty-slot images when no item is held. An item
 * dropped on the DragAndDropZone reaches HandleItemContainer, which applies the container's item
 * and passes it to SetItem. SetItem stores the item, refreshes the view and raises ItemChanged
 * with the old and the new item. While a usable, unexpired item is shown, the slot listens to its
 * end of use and its time-to-live, and it empties itself when use ends.
 */
using System;
using static GameConstants.BuildingConstants;
using InputSystem;
using InventorySystem;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoItemButtonPresenter: UIButtonPresenter, IItemOwner, IAvatarOwner
{
	[SerializeField] private Image _itemImage;
	[SerializeField] private Image _itemBGImage;
	
	[SerializeField] private GameObject _itemAvatar;

	[SerializeField]
	private Image _emptySlotImg;
	[SerializeField]
	private Image _emptySlotPlusImg;
	[SerializeField]
	protected UIProgressBarPresenter _progressBarPresenter;
	[SerializeField]
	protected UILabelPresenter _labelPresenter;
	
	[SerializeField] private Color _openColor;
	[SerializeField] private Color _lockColor;
	[SerializeField] private Color _selectedColor;

	public event Action<AppliedItem, AppliedItem> ItemChanged;
	
	public Image ItemBGImage => _itemBGImage;
	public Image ItemEmptySlotImg => _emptySlotImg;
	public Image ItemEmptySlotPlusImg => _emptySlotPlusImg;

	public bool IsSelected { get; private set; }
		
	private BuildingSlotState _state;
	private AppliedItem _item;

	private DragAndDropZone _dragAndDropZone;
	private Sprite _defaultItemImage;
	private DragObjectController _dragObject;
	
	/// <summary>
	/// Only Open enables drag and drop. None, Lock and Unlock show the lock color, hide the
	/// empty-slot images and disable both drag components, and Open does not turn those images back
	/// on.
	/// </summary>
	public void SetState(BuildingSlotState buildingSlotState)
	{
		_state = buildingSlotState;
		
		switch (buildingSlotState)
		{
			case BuildingSlotState.None:
			case BuildingSlotState.Lock:
			case BuildingSlotState.Unlock:
				_itemBGImage.color = _lockColor;
				_emptySlotImg.enabled = false;
				_emptySlotPlusImg.enabled = false;
				SetDragAndDropEnabled(false);
				break;
			case BuildingSlotState.Open:
				_itemBGImage.color = _openColor;
				SetDragAndDropEnabled(true);
				break;
		}
	}
	
	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClicked);

		_dragObject = GetComponent<DragObjectController>();
		_dragAndDropZone = GetComponent<DragAndDropZone>();
		_dragAndDropZone.DropRectBound = ViewBounds;
		_dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandledObjectEvent;
		
		_defaultItemImage = _itemImage.sprite;
		if (_item == null)
		{
			_itemImage.enabled = false;
		}
		SetDragAndDropEnabled(true);
	}

	public void SetSelected(bool isSelected)
	{
		IsSelected = isSelected;
		
		// Selection changes the background only in the Open state, and any other state forces the
		// lock color even when the slot is selected.
		if(_state == BuildingSlotState.Open)
		{
			if(isSelected)
			{
				_itemBGImage.color = _selectedColor;
				
			}
			else
			{
				_itemBGImage.color = _openColor;
			}
		
		}
		else
		{
			_itemBGImage.color = _lockColor;
		}
	}

	private void UpdateButtonContentWithCurrentItem()
	{
		if (_item != null)
		{
			_emptySlotImg.enabled = false;
			_emptySlotPlusImg.enabled = false;
			_itemImage.enabled = true;
			_itemImage.sprite = _item.Type.Icon;

			_dragObject.SetAvatarOwner(this, false);
			_dragObject.ObjectOwner = this;

			// The bar and label appear only for a usable item that has not expired, and otherwise
			// they are hidden.
			UpdateProgress(_item.Usable && !_item.Expired);
		}
		else
		{
			_dragAndDropZone.enabled = true;
			_emptySlotImg.enabled = true;
			_emptySlotPlusImg.enabled = true;
			_itemImage.sprite = _defaultItemImage;
			_itemImage.enabled = false;

			_dragObject.ClearOnDragEnd(true);
			UpdateProgress(false);
		}
	}

	private void UpdateProgress(bool enable)
	{
		if (enable)
		{
			_progressBarPresenter.Show();
			_labelPresenter.Show();
			// The else branch removes these same two handlers from the current item when there is
			// one.
			_item.EndedUse += Item_EndedUse;
			_item.LeftTimeToLive.Bind(Item_TTLChanged);
		}
		else
		{
			_progressBarPresenter.Hide();
			_labelPresenter.Hide();
			if (_item != null)
			{
				_item.EndedUse -= Item_EndedUse;
				_item.LeftTimeToLive.Detach(Item_TTLChanged);
			}
		}
	}

	private void Item_EndedUse(AppliedItem obj)
	{
		// Notices from any item other than the one now held are ignored, and the held item empties
		// the slot through SetItem.
		if (obj != _item)
		{
			return;
		}
		SetItem(null);
	}
	
	private void Item_TTLChanged(float newValue)
	{
		var time = new TimeSpan(0, 0, (int) newValue);
		// Progress is the share of life already used: with a TimeToLive of 600 and 150 seconds
		// left, 1 - 150/600 gives 0.75. The label shows the time left, cut to whole seconds by the
		// int cast.
		_progressBarPresenter.SetProgress(1 - newValue / _item.Type.TimeToLive);
		_labelPresenter.SetText(Formating.TimeToString(time, true), false);
	}

	private void SetDragAndDropEnabled(bool enable)
	{
		if (_dragObject)
		{
			_dragObject.enabled = enable;
		}

		if(_dragAndDropZone)
		{
			_dragAndDropZone.enabled = enable;
		}
	}

	private void HandleOnZoneHandledObjectEvent(DragObjectController obj)
	{
		// Only drops whose owner is an item container are handled, and any other dragged object is
		// ignored.
		var itemContainer = obj.ObjectOwner as IItemContainer;
		if (itemContainer != null)
		{
			HandleItemContainer(itemContainer);
		}
	}
		
	private void HandleItemContainer(IItemContainer container)
	{
		var item = container.Item;
		if (item == null)
		{
			return;
		}
		if (!CanAssignItem(item.Type))
		{
			return;
		}
		// Replacing a usable item asks for confirmation first. The new item is applied and set
		// only in the confirm callback, so declining leaves both items unchanged.
		if (_item != null && _item.Usable)
		{
			var title = "Warning";
			var message = "Replacing this item will discard the original item. Do you want to replace it?";
			var alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
			var type = BaseAlertController.AlertType.BtnNoYesRed;
			alert.ShowAlert(title, message, null, () =>
			{
				var appliedItem = item.Apply();
				SetItem(appliedItem);
			}, type, -1);
		}
		else
		{
			var appliedItem = item.Apply();
			SetItem(appliedItem);
		}
	}

	
	public AppliedItem Item => _item;
	
	public bool CanAssignItem(ItemType item)
	{
		// A null type is accepted, as is any type whose assignment allows buildings.
		if(item == null || item.Assignment.CanAssignToBuilding)
		{
			return true;
		}
		return false;
	}

	public void SetItem(AppliedItem item)
	{
		if (_item != null)
		{
			_item.LeftTimeToLive.Detach(Item_TTLChanged);
		}

		// A usable item that has already expired counts as no item, so the slot shows as empty.
		if (item != null && item.Usable && item.Expired)
		{
			item = null;
		}

		var oldItem = _item;
		
		_item = item;
		UpdateButtonContentWithCurrentItem();
		
		// Listeners receive the previous item and the stored one, which may be null even when a
		// non-null item was passed in.
		ItemChanged?.Invoke(oldItem, _item);
	}

	public GameObject GetAvatar()
	{
		if (_itemAvatar == null)
		{
			return null;
		}
		_itemAvatar.SetActive(true);
		_itemAvatar.GetComponent<Image>().sprite = _itemImage.sprite;
		return _itemAvatar;
	}

	public Rect GetViewRect()
	{
		// Converts the view bounds to screen pixels: the size is scaled by the main canvas scale
		// factor, and the rectangle is centered on the UI camera's screen point. For example, a
		// 100x100 rect at scale 2 becomes 200x200.
		var viewPosition = MonoSingleton<InputManager>.Instance.UICamera.WorldToScreenPoint(ViewBounds.position);

		var canvas = CanvasFinder.GetMainCanvas();
		var rect = ViewBounds.rect;
		rect.size *= canvas.scaleFactor;
		rect.center = new Vector2(viewPosition.x, viewPosition.y);
		return rect;
	}

	public void OnAvatarReturned()
	{
		if (_itemAvatar == null)
		{
			return;
		}
		_itemAvatar.SetActive(false);
	}
}
