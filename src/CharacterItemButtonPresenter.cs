/*
 * A character's equipment slot button. It shows the applied item's icon or empty-slot art, takes
 * items dropped on its drag-and-drop zone and lets its own item be dragged out. SetHumanPost
 * decides the slot's role: Crew and Staff make it interactive and its drag owner, while other
 * posts clear the drag owner and make it inactive. An item with time-to-live left locks the slot
 * against drags and drops and shows a progress bar and a countdown until EndedUse empties the
 * slot. ChangeItem replaces the item and raises ItemChanged with the old and new items; UpdateItem
 * only refreshes the view.
 */
using InventorySystem;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharacterItemButtonPresenter : UIButtonPresenter, IItemOwner, IAvatarOwner {

    /// <summary>
    /// Raised with the old and new item, and only through ChangeItem.
    /// </summary>
    public event Action<AppliedItem, AppliedItem> ItemChanged;

    [SerializeField] private Image _itemImage;
    [SerializeField] private Image _emptySlotImg;
    [SerializeField] private Image _emptySlotPlusImg;
    [SerializeField] private GameObject _itemAvatar;
    [SerializeField] protected UIProgressBarPresenter _progressBarPresenter;
    [SerializeField] protected UILabelPresenter _labelPresenter;
    /// <summary>
    /// CanAssignItem accepts only item types whose assignment equals this value.
    /// </summary>
    [SerializeField] GameConstants.Items.HumanAssignment _humanAssigment;
    /// <summary>
    /// Replaced in Awake by the item image's starting sprite, which is restored whenever the slot
    /// empties.
    /// </summary>
    [SerializeField] Sprite _defaultItemImage;
    /// <summary>
    /// The tint the button gets when it becomes interactive; the inactive and selected tints are
    /// used the same way.
    /// </summary>
    [SerializeField] Color _activeColor = new Color(0.3f, 0.61f, 0.85f, 1);
    [SerializeField] Color _inactiveColor = new Color(0.74f, 0.74f, 0.74f, 1);
    [SerializeField] Color _selectedColor = new Color(0.19f, 0.19f, 0.19f, 1);

    DragAndDropZone _dragAndDropZone;
    DragObjectController _dragObject;
    AppliedItem _item;
    HumanCharacteristic.Post _humanPost;

    void IItemOwner.SetItem(AppliedItem item) {
        ChangeItem(item);
    }

    public GameConstants.Items.HumanAssignment HumanAssignment {
        get { return _humanAssigment; }
    }

    public bool IsSelected {
        get; private set;
    }
    
    private void Awake() {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClicked);
        _dragObject = GetComponent<DragObjectController>();
        _dragAndDropZone = GetComponent<DragAndDropZone>();
        // Drops are tested against this button's own view bounds.
        _dragAndDropZone.DropRectBound = ViewBounds;
        _defaultItemImage = _itemImage.sprite;
        // Every interactivity change clears the selection and tints the button.
        IsInteractive.ValueChanged += ToggleButton;
    }

    /// <summary>
    /// Unsubscribing first keeps repeated enables from adding the drop handler twice. A slot locked
    /// by an in-use TTL item gets none.
    /// </summary>
    private void OnEnable() {
        UnsubscribeOnZoneEvents();
        if (_dragObject.enabled) {
            SubscribeOnZoneEvents();
        }
    }

    private void OnDisable() {
        UnsubscribeOnZoneEvents();
        // Hides the countdown and detaches the TTL listeners from the current item.
        UpdateProgress(false);
    }

    public void SetHumanPost(HumanCharacteristic.Post post) {
        _humanPost = post;
        // Unsubscribing before subscribing keeps a single drop handler. The drag owner is set only
        // if an item is present.
        if (_humanPost == HumanCharacteristic.Post.Crew || _humanPost == HumanCharacteristic.Post.Staff) {
            UnsubscribeOnZoneEvents();
            SubscribeOnZoneEvents();
            IsInteractive.Set(true);
            if (_item != null) {
                _dragObject.SetAvatarOwner(this);
                _dragObject.ObjectOwner = this;
            }
        } else {
            UnsubscribeOnZoneEvents();
            _dragObject.SetAvatarOwner(null);
            _dragObject.ObjectOwner = null;
            IsInteractive.Set(false);
        }
    }

    public void SetSelected(bool isSelected) {
        // Ignored while the button is not interactive, so the inactive tint stays.
        if (!IsInteractive.Value) {
            return;
        }

        IsSelected = isSelected;
        GetComponent<Image>().color = isSelected ? _selectedColor : _activeColor;
    }

    public void UpdateItem(AppliedItem item) {
        // The old item's TTL lock goes with it; SetItemWithTTL locks again for a new TTL item.
        _dragObject.enabled = true;
        if (item != null) {
            // Runs before _item is replaced, so the listeners are detached from the previous item.
            UpdateProgress(false);
            _item = item;
            _emptySlotImg.enabled = false;
            _emptySlotPlusImg.enabled = false;
            _itemImage.enabled = true;
            _itemImage.sprite = _item.Type.Icon;
            if (_humanPost == HumanCharacteristic.Post.Crew || _humanPost == HumanCharacteristic.Post.Staff) {
                _dragObject.SetAvatarOwner(this);
                _dragObject.ObjectOwner = this;
                // Any item with time left locks the slot.
                if (_item.LeftTimeToLive.Value > 0) {
                    SetItemWithTTL(_item);
                }
                // The countdown shows only for an item that is usable and not expired.
                UpdateProgress(_item.Usable && !_item.Expired);
            }
            IsInteractive.Set(true);
        } else {
            _emptySlotImg.enabled = true;
            // The plus sign and interactivity depend on the post: RadioWorker and None get
            // neither.
            _emptySlotPlusImg.enabled = _humanPost != HumanCharacteristic.Post.RadioWorker && _humanPost != HumanCharacteristic.Post.None;
            _itemImage.enabled = false;
            _itemImage.sprite = _defaultItemImage;
            _dragObject.ClearOnDragEnd();
            UpdateProgress(false);
            IsInteractive.Set(_humanPost != HumanCharacteristic.Post.RadioWorker && _humanPost != HumanCharacteristic.Post.None);
            // _item is cleared last so that UpdateProgress(false) above can still detach from the
            // old item.
            _item = item;
        }
    }

    private void UpdateProgress(bool enable) {
        if (enable) {
            _progressBarPresenter.Show();
            _labelPresenter.Show();
            // Removing before adding leaves exactly one EndedUse subscription, even when
            // SetItemWithTTL has already added the same handler.
            _item.EndedUse -= TTLItemEndUsage;
            _item.EndedUse += TTLItemEndUsage;
            _item.LeftTimeToLive.Bind(Item_TTLChanged);
        } else {
            _progressBarPresenter.Hide();
            _labelPresenter.Hide();
            if (_item != null) {
                _item.EndedUse -= TTLItemEndUsage;
                _item.LeftTimeToLive.Detach(Item_TTLChanged);
            }
        }
    }

    private void Item_TTLChanged(float newValue) {
        if (_item != null) {
            // With a total TTL of 3600 and 900 left, the bar shows 0.75, and the label shows 900
            // whole seconds.
            TimeSpan timeToString = new TimeSpan(0, 0, (int)newValue);
            _progressBarPresenter.SetProgress(1f - newValue / _item.Type.TimeToLive);
            _labelPresenter.SetText(Formating.TimeToString(timeToString));
        } else {
            // If the item is gone, the slot resets to empty.
            UpdateItem(_item);
        }
    }

    private void SubscribeOnZoneEvents() {
        // Zone drops are not handled for the None post.
        if (_dragAndDropZone != null && _humanPost != HumanCharacteristic.Post.None) {
            _dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandledObjectEvent;
        }
    }

    private void UnsubscribeOnZoneEvents() {
        if (_dragAndDropZone != null) {
            _dragAndDropZone.OnZoneHandledObjectEvent -= HandleOnZoneHandledObjectEvent;
        }
    }

    private void HandleOnZoneHandledObjectEvent(DragObjectController obj) {
        // Reacts only to dragged objects owned by an item container that holds an item of a
        // matching type.
        IItemContainer container = obj.ObjectOwner as IItemContainer;
        if (container != null) {
            if (container.Item == null) {
                return;
            }
            if (CanAssignItem(container.Item.Type)) {
                // Replacing a usable item first asks for confirmation; the new item is applied
                // only when the player confirms. Otherwise it is applied at once.
                if (_item != null && _item.Usable) {
                    string title = "Warning";
                    string content = "Replacing this item will discard the original item. Do you want to replace it?";
                    AlertWindowController alertController = new AlertWindowController(WindowsPool.Instance);
                    BaseAlertController.AlertType actionType = BaseAlertController.AlertType.BtnNoYesRed;
                    alertController.ShowAlert(title, content, null, () => {
                        AppliedItem newItem = container.Item.Apply();
                        ChangeItem(newItem);
                    }, actionType, -1);
                } else {
                    AppliedItem newItem = container.Item.Apply();
                    ChangeItem(newItem);
                }
            }
        }
    }

    public GameObject GetAvatar() {
        _itemAvatar.SetActive(true);
        _itemAvatar.GetComponent<Image>().sprite = _itemImage.sprite;
        return _itemAvatar;
    }

    public Rect GetViewRect() {
        // Converts the bounds to screen space: the centre is the world position as the UI camera
        // sees it, and the size is scaled by the main canvas scale factor, so a 100x100 rect at
        // factor 2 becomes 200x200.
        Vector3 viewPosition = InputSystem.InputManager.Instance.UICamera.WorldToScreenPoint(ViewBounds.position);
        Canvas canvas = CanvasFinder.GetMainCanvas();
        Rect result = ViewBounds.rect;
        result.size = result.size*canvas.scaleFactor;
        result.center = new Vector2(viewPosition.x, viewPosition.y);
        return result;
    }

    public void OnAvatarReturned() {
        _itemAvatar.SetActive(false);
    }

    public AppliedItem Item {
        get {
            return _item;
        }
    }

    public bool CanAssignItem(ItemType item) {
        // A null type is always accepted.
        return item == null || item.Assignment.HumanAssignment == _humanAssigment;
    }

    private void ChangeItem(AppliedItem item) {
        // The same instance causes no refresh and no ItemChanged.
        if (_item == item) {
            return;
        }

        AppliedItem old = _item;
        UpdateItem(item);

        if (ItemChanged != null) {
            ItemChanged.Invoke(old, _item);
        }
    }

    /// <summary>
    /// Locks the slot: drops are unhandled and dragging is off until TTLItemEndUsage runs.
    /// </summary>
    private void SetItemWithTTL(AppliedItem item) {
        item.EndedUse += TTLItemEndUsage;
        UnsubscribeOnZoneEvents();
        _dragObject.enabled = false;
    }

    /// <summary>
    /// Unlocks the slot and empties it. Because this goes through UpdateItem, ItemChanged is not
    /// raised.
    /// </summary>
    void TTLItemEndUsage(AppliedItem item) {
        SubscribeOnZoneEvents();
        _dragObject.enabled = true;
        UpdateItem(null);
    }

    void ToggleButton(bool isInteractive) {
        // SetSelected runs first. When the button is not interactive it returns early, so only the
        // tint below applies.
        SetSelected(false);
        Image btnImage = GetComponent<Image>();
        btnImage.color = isInteractive ? _activeColor : _inactiveColor;
    }
}
