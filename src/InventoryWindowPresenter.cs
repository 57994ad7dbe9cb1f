/*
 * Drives an inventory window: it lists the owned items of the active tab's category in a pool of
 * slot presenters, shows the selected item's name, icon and stats, and attaches a use panel to the
 * selected slot. Show subscribes to the inventory collection, each item's count, slot clicks, the
 * drag-drop zone and the fire message, and Hide undoes those subscriptions, so the two must stay
 * paired. Inventory changes go through OnInventoryItemAdded and OnInventoryItemRemoved, which
 * resize the scroll view and refill slots. UpdateSlotsSelection then re-highlights the slot
 * holding _selectedItem and redraws the info panel through UpdatePresenterInfo.
 */
using System;
using System.Collections.Generic;

using Core;
using Core.Messaging;

using InventorySystem.Models;

using GameConstants;
using static GameConstants.BuildingConstants;
using static GameConstants.Items;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Implements IHandleMessage so the global message bus can deliver FireHumanMessage, but only
/// between Show and Hide, where the subscription is made and removed.
/// </summary>
public class InventoryWindowPresenter : UIDataViewPresenter, IHandleMessage<FireHumanMessage>
{
    //Handle fire during presenter lifecycle
    void IHandleMessage<FireHumanMessage>.Handle(object sender, FireHumanMessage message)
    {
        // Hide also unsubscribes from the message bus, so no further fire messages arrive until
        // the next Show.
        Hide();
    }
    
    [Header("Header")]
    [SerializeField]
    private Text _itemNameLabel;
    [SerializeField]
    private Text _itemSubTitleLabel;
    [SerializeField]
    private Image _itemAvatarImage;
    
    [Header("Tabs")]
    [SerializeField]
    private InventoryTabPanelPresenter _inventoryTabPanelPresenter;
    
    [Header("Stats")]
    [SerializeField]
    private Text[] _statLabels;
    /// <summary>
    /// Indexed in step with _statLabels for human items, so it needs at least as many entries as
    /// _statLabels.
    /// </summary>
    [SerializeField]
    private Color[] _characterStatLabelColor;
    /// <summary>
    /// For human items, entries 0 to 3 sit beside the strength, intelligence, speed and charisma
    /// labels, and entry 4 beside the duration label.
    /// </summary>
    [SerializeField]
    private Image[] _characterStatImages;
    /// <summary>
    /// Filled in order for building items: one entry per sorted buff type, then one for duration if
    /// an entry is left.
    /// </summary>
    [SerializeField]
    private Image[] _buildingStatImages;
    [SerializeField]
    private Sprite _growSpeedItemImage;
    [SerializeField]
    private Color _growSpeedItemColor;
    [SerializeField]
    private Sprite _saleBonusItemImage;
    [SerializeField]
    private Color _saleBonusItemColor;
    [SerializeField]
    private Sprite _durationItemImage;
    [SerializeField]
    private Color _durationItemColor;
    
    [Header("Slots")]
    [SerializeField]
    private List<InventorySlotPresenter> _slots;
    [SerializeField]
    private Text _slotCounterLabel;
    [SerializeField]
    private GameObject _avatar;
    
    [Header("Scroll")]
    [SerializeField]
    private CustomUiScrollView _customUiScrollView;
    
    [Header("Use Button")]
    [SerializeField]
    private InventoryUsePanelPresenter _usePanelPresenter;
    public InventoryUsePanelPresenter UsePanelPresenter { get { return _usePanelPresenter; } }
    
    private DragAndDropZone _dragAndDropZone;
    
    private DragObjectController _dragObj;
    /// <summary>
    /// Fetched from this GameObject on first access and cached in _dragObj.
    /// </summary>
    private DragObjectController DragObject
    {
        get
        {
            if (_dragObj == null)
            {
                _dragObj = GetComponent<DragObjectController>();
            }

            return _dragObj;
        }
    }

    /// <summary>
    /// Guards SubscribeInventory against attaching the same handlers twice when Show and
    /// SetupOwnedItems both run.
    /// </summary>
    private bool _inventorySubscribed;
    private IInventoryController _inventory;
    private Item _selectedItem;
    private InventorySlotPresenter _selectedInventorySlot;

    /// <summary>
    /// Null until SetBuildingType is called; once set, GetOwnItemByType keeps only building
    /// equipment carrying at least one of these buff types.
    /// </summary>
    private List<BuffTypes> _buildingBuffTypes;

    /// <summary>
    /// Starts at HandItem, so the OnActiveTabChanged(HandItem) call in Show returns early unless
    /// another category became active since.
    /// </summary>
    private ItemCategories _activeTabType = ItemCategories.HandItem;

    /// <summary>
    /// Runs before Init and Show: hides every stat widget and the header, and hooks the drag-drop
    /// zone callback once; Show and Hide only enable and disable the zone component.
    /// </summary>
    private void Awake()
    {
        // Runs while _slots holds only the inspector-assigned slots, filling _avatar from the
        // scene holder when the inspector left it empty.
        SetAvatar();
        
        // hide stats by default
        for (int i = 0; i < _characterStatImages.Length; i++)
        {
            _characterStatImages[i].enabled = false;
        }

        for (int i = 0; i < _buildingStatImages.Length; i++)
        {
            _buildingStatImages[i].enabled = false;
        }
        
        for (int i = 0; i < _statLabels.Length; i++)
        {
            _statLabels[i].enabled = false;
        }
        
        // hide labels by default
        _itemNameLabel.text = "EMPTY";
        _itemSubTitleLabel.text = string.Empty;
        _itemAvatarImage.enabled = false;

        // subscribe on drag+drop events
        _dragAndDropZone = GetComponent<DragAndDropZone>();
        // Subscribed once for the object's lifetime; Hide disables the zone component instead of
        // removing this handler.
        _dragAndDropZone.OnZoneHandledObjectEvent += HandleOnZoneHandledObjectEvent;
        // Restricts drops to the rectangle given by ViewBounds.
        _dragAndDropZone.DropRectBound = ViewBounds;
    }

    public override void Init()
    {
        base.Init();

        _usePanelPresenter.Init();
        _inventoryTabPanelPresenter.Init();
        // Opens HandItem first, matching the default value of _activeTabType.
        _inventoryTabPanelPresenter.SwitchTab(ItemCategories.HandItem);
    }

    public override void Show()
    {
        // Places the window one sibling below the collection window when that is open, so the
        // collection window draws over it, and otherwise one above the HUD.
        BaseWindowController boostersWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow);

        int siblingIndex = boostersWindow != null ? boostersWindow.CurrentSiblingIndex - 1 : Game.Controller.HUDSiblinIndex + 1;
        SetPriority(siblingIndex);
        
        // Does nothing until SetupOwnedItems has supplied an inventory, or when already
        // subscribed.
        SubscribeInventory();

        for (int i = 0; i < _slots.Count; i++)
        {
            // Unsubscribing first keeps each slot's click handler attached only once even if Show
            // runs twice without Hide.
            UnsubscribeInventorySlotPresenter(_slots[i]);
            SetupInventorySlotPresenter(_slots[i]);
        }
       
        // With no selection, UpdateSlotsSelection clears the highlight and the info panel whatever
        // this flag says.
        bool showUsePanel = _selectedItem != null;
        UpdateSlotsSelection(showUsePanel);
        
        SubscribeOnZoneEvents();
        
        Messaging.GlobalMessageBus.Subscribe<FireHumanMessage>(this);

        _inventoryTabPanelPresenter.Show();
        // Subscribed here and removed in Hide; the direct call below resets the slot contents to
        // HandItem when another category was active.
        _inventoryTabPanelPresenter.OnActiveTabTypeChanged += OnActiveTabChanged;
        OnActiveTabChanged(ItemCategories.HandItem);

        base.Show();
    }

    public override void Hide()
    {
        // Undoes the subscriptions made in Show; the drag-drop zone is disabled rather than
        // unsubscribed.
        for (int i = 0; i < _slots.Count; i++)
        {
            UnsubscribeInventorySlotPresenter(_slots[i]);
        }
        
        _usePanelPresenter.Hide();

        UnsubscribeInventory();

        UnsubscribeOnZoneEvents();

        Messaging.GlobalMessageBus.Unsubscribe<FireHumanMessage>(this);

        _inventoryTabPanelPresenter.OnActiveTabTypeChanged -= OnActiveTabChanged;
        _inventoryTabPanelPresenter.Hide();

        base.Hide();
    }

    /// <summary>
    /// Handlers come off the old inventory before the field changes, so its events no longer reach
    /// this window; the slots are then refilled for the active tab.
    /// </summary>
    public void SetupOwnedItems(IInventoryController inventory)
    {
        UnsubscribeInventory();

        _inventory = inventory;

        SubscribeInventory();

        RefreshSlots();
    }

    public void OpenTab(ItemCategories type)
    {
        _inventoryTabPanelPresenter.SwitchTab(type);
    }
    
    // Can use for ignore Item.BuffTypes.Building type if current building type dont support it
    // Store Building.BuffTypes as private variable
    public void SetBuildingType(BuildingConstants.BuildingType type)
    {
        // The allowed buff types filter BuildingEquipment items in GetOwnItemByType on the next
        // refresh.
        _buildingBuffTypes = Game.Controller.StaticData.City.AllowedBuffTypes[type];
    }
    
    /// <summary>
    /// Ignores repeat notifications for the current category; otherwise refills slots, drops the
    /// selection and selects the first slot's item without showing the use panel.
    /// </summary>
    private void OnActiveTabChanged(ItemCategories type)
    {
        if (_activeTabType == type)
            return;

        _activeTabType = type;

        RefreshSlots();

        _selectedItem = null;
        DeselectAll();

        TrySelectFirstSlot();
    }

    private void TrySelectFirstSlot()
    {
        // Reads slot 0 directly, so _slots must not be empty; RefreshSlots sizes the scroll view
        // for at least nine elements.
        Item item = _slots[0].Item;

        if (item != null)
        {
            _selectedItem = item;
            // false keeps the use panel hidden for this automatic selection.
            UpdateSlotsSelection(false);
        }
    }

    private void RefreshSlots()
    {
        // reset slots to prevent false events for item changes like count, add, remove
        for (int i = 0; i < _slots.Count; i++)
        {
            var slot = _slots[i];
            slot.StoreItem(null);
        }

        // Items come in inventory order, so slot i receives the i-th matching item.
        List<Item> itemsByType = GetOwnItemByType();
        // Resizing can add or remove slots through OnAddScrollItem and OnRemoveScrollItem before
        // the fill loops index _slots.
        UpdateScrollItems(itemsByType.Count);

        // When the scroll view cannot supply enough slots, every slot stays empty from the reset
        // above and the selection is not refreshed.
        if (itemsByType.Count > _slots.Count)
        {
            Debug.LogError("Cannot fill items: not enough slots");
            return;
        }

        // active slots
        for (int i = 0; i < itemsByType.Count; i++)
        {
            Item item = itemsByType[i];
            InventorySlotPresenter slot = _slots[i];
            slot.StoreItem(item);
        }

        // deactivated slots
        for (int i = itemsByType.Count; i < _slots.Count; i++)
        {
            var slot = _slots[i];
            slot.StoreItem(null);
        }

        // Re-highlights the slot now holding _selectedItem, or clears the info panel if nothing is
        // selected.
        UpdateSlotsSelection();
    }

    /// <summary>
    /// Attaches the collection handler, a count handler on each current item and the transform
    /// handler on slot 0; items added later get their count handler in OnInventoryOwnItemsChanged.
    /// </summary>
    private void SubscribeInventory()
    {
        if (_inventorySubscribed || _inventory == null)
        {
            return;
        }

        _inventorySubscribed = true;

        // subscribe for dynamic items changes
        _inventory.OwnItems.CollectionChanged += OnInventoryOwnItemsChanged;

        // subscribe for items count changes
        for (int i = 0; i < _inventory.OwnItems.Count; ++i)
        {
            var item = _inventory.OwnItems[i];
            item.Count.SChanged += OnInventoryItemCountChanged;
        }

        if (_slots.Count > 0)
        {
            // Movements of slot 0 within the delta range checked in HandleOnSlotTransformChanged
            // hide the use panel.
            _slots[0].OnTransformChangedEvent += HandleOnSlotTransformChanged;
        }
    }

    /// <summary>
    /// Clears the flag even without an inventory, so the next SubscribeInventory will attach
    /// handlers again.
    /// </summary>
    private void UnsubscribeInventory()
    {
        _inventorySubscribed = false;

        if (_inventory == null)
        {
            return;
        }

        _inventory.OwnItems.CollectionChanged -= OnInventoryOwnItemsChanged;

        for (int i = 0; i < _inventory.OwnItems.Count; ++i)
        {
            var item = _inventory.OwnItems[i];
            item.Count.SChanged -= OnInventoryItemCountChanged;
        }

        if (_slots.Count > 0)
        {
            _slots[0].OnTransformChangedEvent -= HandleOnSlotTransformChanged;
        }
    }

    /// <summary>
    /// Attaches click handling and the shared avatar object to a slot;
    /// UnsubscribeInventorySlotPresenter is its counterpart.
    /// </summary>
    private void SetupInventorySlotPresenter(InventorySlotPresenter slotPresenter)
    {
        slotPresenter.SubscribeOnSlotClick(OnClicked);
        slotPresenter.SetAvatar(_avatar);
    }

    private void UnsubscribeInventorySlotPresenter(InventorySlotPresenter slotPresenter)
    {
        slotPresenter.UnsubscribeOnSlotClick(OnClicked);
        // Also clears the highlight, so a hidden window leaves no slot drawn as selected.
        slotPresenter.SetButtonSelected(false);
    }
    
    private void SubscribeOnZoneEvents()
    {
        if (_dragAndDropZone != null)
        {
            // Enabling the component lets the zone handle drops while the window is shown; the
            // event handler stays attached from Awake.
            _dragAndDropZone.enabled = true;
        }
    }
    
    private void UnsubscribeOnZoneEvents()
    {
        if (_dragAndDropZone != null)
        {
            _dragAndDropZone.enabled = false;
        }
    }

    /// <summary>
    /// When an object handled by the zone belongs to an item owner holding a non-usable item, the
    /// owner's item is cleared.
    /// </summary>
    private void HandleOnZoneHandledObjectEvent(DragObjectController obj)
    {
        IItemOwner itemOwner = obj.ObjectOwner as IItemOwner;
        if (itemOwner != null && itemOwner.Item != null && !itemOwner.Item.Usable)
        {
            itemOwner.SetItem(null);
        }
    }

    private void OnAddScrollItem(GameObject addedGO)
    {
        // Called by the scroll view for each element it creates; elements without a slot presenter
        // are skipped.
        InventorySlotPresenter slot = addedGO.GetComponent<InventorySlotPresenter>();
        if (slot != null)
        {
            // need to update reference to pass nullchecks on inventory item changed
            SetupInventorySlotPresenter(slot);
            slot.StoreItem(null);
            // Appended at the end, so new slots take the highest indices and are filled last by
            // RefreshSlots.
            _slots.Add(slot);
        }
    }
    
    private void OnRemoveScrollItem(GameObject removedGO)
    {
        InventorySlotPresenter slot = removedGO.GetComponent<InventorySlotPresenter>();
        if (slot != null)
        {
            slot.StoreItem(null);
            UnsubscribeInventorySlotPresenter(slot);
            _slots.Remove(slot);
        }
    }

    public void UpdateScrollItems(int itemsCount)
    {
        // Rounds up to whole rows of three with a floor of nine: 4 items give max(9, 4) = 9, so 3
        // rows and 9 elements; 10 items give ceil(10 / 3) = 4 rows, so 12 elements.
        int totalCount = Mathf.CeilToInt(Mathf.Max(9, itemsCount) / 3f) * 3;
        _customUiScrollView.SetElementCount(totalCount);
        // Slot presenters for created or dropped elements reach _slots through the two callbacks.
        _customUiScrollView.CreateAllElements(true, OnAddScrollItem, OnRemoveScrollItem);
    }

    /// <summary>
    /// Acts only on counts of 0 or 1: at 0, a slotted item is removed and later slots refilled; at
    /// 1, an item not yet in any slot is added. A count of 1 for an item already in a slot, or any
    /// count above 1, leaves the layout as it is.
    /// </summary>
    private void OnInventoryItemCountChanged(Item item)
    {
        if (item.Count.Value > 1)
        {
            return;
        }
        for (int i = 0; i < _slots.Count; ++i)
        {
            if (_slots[i].Item == item)
            {
                if (item.Count.Value == 0)
                {
                    OnInventoryItemRemoved(item);
                }

                return;
            }
        }

        if (item.Count.Value > 0)
        {
            OnInventoryItemAdded(item);
        }
    }

    /// <summary>
    /// Only Add and Remove are handled; other collection actions leave the slots unchanged until
    /// the next refresh.
    /// </summary>
    private void OnInventoryOwnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                foreach (Item item in e.NewItems)
                {
                    OnInventoryItemAdded(item);
                    // The count handler is attached after adding, as SubscribeInventory does for
                    // items present at subscription time.
                    item.Count.SChanged += OnInventoryItemCountChanged;
                }
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                foreach (Item item in e.OldItems)
                {
                    OnInventoryItemRemoved(item);
                    item.Count.SChanged -= OnInventoryItemCountChanged;
                }
                break;
        }
    }
    
    /// <summary>
    /// An item of the active category goes into the first empty slot, then RefreshSlots rebuilds
    /// every slot from the inventory, so the final order follows the inventory. An item of another
    /// category asks the tab panel to switch to that category instead.
    /// </summary>
    private void OnInventoryItemAdded(Item item)
    {
        if (item == null)
        {
            return;
        }

        // refresh tab if changes are with currently active tab or switch tab to item category
        if (item.Type.Category == _activeTabType)
        {
            int itemsByTypeCount = GetOwnItemByType().Count;

            // Grows the scroll view only when needed, so that an empty slot exists for the loop
            // below.
            if (itemsByTypeCount > _slots.Count)
            {
                UpdateScrollItems(itemsByTypeCount);
            }

            bool hasAdded = false;
            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i].IsSlotEmpty)
                {
                    _slots[i].StoreItem(item);
                    hasAdded = true;
                    break;
                }
            }

            if (hasAdded)
            {
                RefreshSlots();
            }
            else
            {
                Debug.LogError("Failed to add new slot for inventory item: " + item.Type.Id);
            }
        }
        else
        {
            OpenTab(item.Type.Category);
        }
    }

    /// <summary>
    /// Refills slots from the removed item's index onward, since earlier slots keep their items.
    /// Removing the item in slot 2 of five: slots 2 and 3 get items 2 and 3 of the new four-item
    /// list, and slot 4 is cleared. An item in no slot gives index -1, which skips the refill loop.
    /// </summary>
    private void OnInventoryItemRemoved(Item item)
    {
        if (item == null)
        {
            return;
        }

        // Looked up before resizing, while the slot still holds the removed item.
        int removedSlotIndex = _slots.FindIndex(s => s.Item == item);
        List<Item> itemsByType = GetOwnItemByType();
        UpdateScrollItems(itemsByType.Count);

        if (itemsByType.Count > _slots.Count)
        {
            Debug.LogError("Cannot fill items: not enough slots");
            return;
        }

        // active slots
        for (int i = removedSlotIndex; i >= 0 && i < itemsByType.Count; i++)
        {
            var slot = _slots[i];
            slot.StoreItem(itemsByType[i]);
        }

        // deactivated slots
        for (int i = itemsByType.Count; i < _slots.Count; i++)
        {
            var slot = _slots[i];
            slot.StoreItem(null);
        }

        // Clearing the selection here makes UpdateSlotsSelection deselect all and hide the use
        // panel.
        if (_selectedItem == item)
        {
            _selectedItem = null;
            _selectedInventorySlot = null;
        }

        //refresh selection
        UpdateSlotsSelection();
    }

    /// <summary>
    /// Highlights the slot holding _selectedItem and redraws the header and stats. The use panel is
    /// attached to that slot only when showUsePanel is true, and it is hidden when no slot was
    /// attached or the slot fails the content-rect check.
    /// </summary>
    private void UpdateSlotsSelection(bool showUsePanel = true)
    {
        if (_selectedItem == null)
        {
            DeselectAll();
            return;
        }

        bool hasSelected = false;

        for (int i = 0; i < _slots.Count; i++)
        {
            InventorySlotPresenter s = _slots[i];

            if (s.IsSlotEmpty)
            {
                s.SetButtonSelected(false);
                continue;
            }

            bool isselected = _selectedItem != null && _selectedItem == s.Item;

            s.SetButtonSelected(isselected);

            if (isselected && showUsePanel)
            {
                _usePanelPresenter.AttachToInventorySlotPresenter(s);
                hasSelected = true;
            }
        }

        // Also looks up _selectedInventorySlot again, which the content-rect check below depends
        // on.
        UpdatePresenterInfo(_selectedItem);

        bool isSlotItemInContentRect = CheckIsSlotItemInContentRect();

        if (!hasSelected || !isSlotItemInContentRect)
        {
            _usePanelPresenter.Hide();
        }

        // A zero delta has magnitude 0, below _minDelta, so this call returns without hiding the
        // panel.
        HandleOnSlotTransformChanged(Vector3.zero);
    }

    /// <summary>
    /// Unselect all buttons
    /// </summary>
    private void DeselectAll()
    {
        // unselect all
        for (int i = 0; i < _slots.Count; i++)
        {
            InventorySlotPresenter s = _slots[i];

            s.SetButtonSelected(false);
        }

        // Passing null also clears _selectedItem and _selectedInventorySlot.
        UpdatePresenterInfo(null);
        _usePanelPresenter.Hide();
    }

    /// <summary>
    /// Reset to true by OnClicked on every click, and changed otherwise only by a repeat click on
    /// the selected item.
    /// </summary>
    private bool _needToCheck = true;
    /// <summary>
    /// A click on an empty slot hides the use panel; a click on another item selects it, posts
    /// SelectItemMessage and redraws the selection. A repeat click on the selected item toggles the
    /// use panel, attaching it only when the slot passes the content-rect check.
    /// </summary>
    private void OnClicked(ViewPresenter button)
    {
        InventorySlotButtonPresenter presenter = button as InventorySlotButtonPresenter;

        bool tempFlag = _needToCheck;             
        _needToCheck = true;
        
        if (presenter.Item == null)
        {
            _usePanelPresenter.Hide();
            return;
        }
        
        if (presenter.Item != _selectedItem)
        {
            _selectedItem = presenter.Item;
            _selectedInventorySlot = GetSlotPresenter(_selectedItem);
            
            Messaging.GlobalMessageBus.Post(this, new SelectItemMessage(_selectedItem.Type.Id));
            
            UpdateSlotsSelection();
        }
        // already selected
        else
        {
            // show/hide use button
            if (_usePanelPresenter.IsVisible)
            {
                _usePanelPresenter.Hide();
                _needToCheck = false;
            }
            else
            {
                if (CheckIsSlotItemInContentRect())
                {
                    // Looks up the slot that owns the clicked button, since the click delivers the
                    // button rather than the slot.
                    _usePanelPresenter.AttachToInventorySlotPresenter(_slots.Find(s => s.SlotButton == presenter));
                    return;
                }

                Debug.LogWarning("Not implemented");
                _needToCheck = !tempFlag;
            }
        }
    }

    /// <summary>
    /// Selects the item of the given button and posts SelectItemMessage on a change; a button with
    /// no item re-highlights the slot of the current selection and hides the use panel.
    /// </summary>
    private void OnSelected(ViewPresenter button)
    {
        InventorySlotButtonPresenter presenter = button as InventorySlotButtonPresenter;

        Item item = presenter.Item;

        if (item == _selectedItem)
        {
            return;
        }

        InventorySlotPresenter previousSlot = GetSlotPresenter(_selectedItem);

        // reset info
        if (item == null)
        {
            previousSlot.SetButtonSelected(true);
            _usePanelPresenter.Hide();
            return;
        }

        _selectedItem = item;
        _selectedInventorySlot = previousSlot;

        if (_selectedItem != null)
        {
            Messaging.GlobalMessageBus.Post(this, new SelectItemMessage(_selectedItem.Type.Id));
        }

        // UpdatePresenterInfo inside this call looks up _selectedInventorySlot again for the new
        // item.
        UpdateSlotsSelection();
    }

    /// <summary>
    /// Returns the first slot holding the item, or null; a null item matches the first slot whose
    /// Item is null.
    /// </summary>
    private InventorySlotPresenter GetSlotPresenter(Item item)
    {
        return _slots.Find(s => s.Item == item);
    }

    /// <summary>
    /// Sets _selectedItem and _selectedInventorySlot as well as drawing the header and stats, so a
    /// null item clears the selection. Every stat widget is hidden first and then enabled according
    /// to the target type.
    /// </summary>
    private void UpdatePresenterInfo(Item item)
    {
        _selectedItem = item;
        var slot = _slots.Find(s => s.Item == _selectedItem);
        _selectedInventorySlot = slot;

        for (int i = 0; i < _characterStatImages.Length; i++)
        {
            _characterStatImages[i].enabled = false;
        }

        for (int i = 0; i < _buildingStatImages.Length; i++)
        {
            _buildingStatImages[i].enabled = false;
        }

        for (int i = 0; i < _statLabels.Length; i++)
        {
            _statLabels[i].enabled = false;
        }

        // clear
        if (_selectedItem == null)
        {
            _itemNameLabel.text = "EMPTY";
            _itemSubTitleLabel.text = string.Empty;
            _itemAvatarImage.enabled = false;
            return;
        }        
        
        _itemNameLabel.text = _selectedItem.Type.Name;
        _itemSubTitleLabel.text = _selectedItem.Type.SubTitle;
        _itemAvatarImage.enabled = true;
        _itemAvatarImage.sprite = _selectedItem.Type.Icon;

        //fill
        var buffTypes = new List<BuffTypes>(_selectedItem.Type.Buffs.Types);
        // Sorting orders the building stat rows by enum value, whatever order the buff collection
        // gives.
        buffTypes.Sort();

        switch (_selectedItem.Type.Assignment.TargetType)
        {
            // Buff i takes image and label i, so the buff count must not exceed the lengths of
            // _buildingStatImages and _statLabels.
            case (Assignment.Building):
                for (int i = 0; i < buffTypes.Count; i++)
                {
                    var buffType = buffTypes[i];
                    var value = _selectedItem.Type.Buffs[buffType];

                    _buildingStatImages[i].enabled = true;
                    _statLabels[i].enabled = true;

                    // Buff values are fractions: 0.5 is shown as +50%.
                    _statLabels[i].text = "+" + (value * 100f) + "%";

                    // Buff types other than these two keep the label's previous color and the
                    // image's previous sprite.
                    switch (buffType)
                    {
                        case (BuffTypes.Item_GrowSpeedBuff):
                            _statLabels[i].color = _growSpeedItemColor;
                            _buildingStatImages[i].sprite = _growSpeedItemImage;
                            break;
                        case (BuffTypes.Item_SaleBonus):
                            _statLabels[i].color = _saleBonusItemColor;
                            _buildingStatImages[i].sprite = _saleBonusItemImage;
                            break;
                    }
                }

                // The duration row takes the first position after the buffs, and only if one is
                // left: two buffs and three images put it at index 2.
                if (_selectedItem.Type.TimeToLive > 0 && buffTypes.Count < _buildingStatImages.Length)
                {
                    float ttl = _selectedItem.Type.TimeToLive;
                    int imgIndex = buffTypes.Count;
                    _buildingStatImages[imgIndex].enabled = true;
                    _statLabels[imgIndex].enabled = true;
                    
                    _statLabels[imgIndex].text = Formating.TimeToString(ttl, false);
                    _statLabels[imgIndex].color = _durationItemColor;
                    _buildingStatImages[imgIndex].sprite = _durationItemImage;
                }

                break;

            // Human items use fixed positions, labels 0 to 3 for strength, intelligence, speed and
            // charisma, each starting at "0", and index 4 for duration; this needs at least five
            // labels and images.
            case (Assignment.Human):
                for (int i = 0; i < _characterStatImages.Length; i++)
                {
                    _characterStatImages[i].enabled = true;
                }

                for (int i = 0; i < _statLabels.Length; i++)
                {
                    _statLabels[i].enabled = true;
                    _statLabels[i].color = _characterStatLabelColor[i];
                    _statLabels[i].text = "0";
                }

                foreach (KeyValuePair<BuffTypes, float> kvp in _selectedItem.Type.Buffs)
                {
                    switch (kvp.Key)
                    {
                        case (BuffTypes.Item_AddStrength):
                            _statLabels[0].text = "+" + kvp.Value;
                            break;
                        case (BuffTypes.Item_AddIntelligence):
                            _statLabels[1].text = "+" + kvp.Value;
                            break;
                        case (BuffTypes.Item_AddSpeed):
                            _statLabels[2].text = "+" + kvp.Value;
                            break;
                        case (BuffTypes.Item_AddCharisma):
                            _statLabels[3].text = "+" + kvp.Value;
                            break;
                    }
                }
                
                if (_selectedItem.Type.TimeToLive > 0)
                {
                    _statLabels[4].text = Formating.TimeToString(_selectedItem.Type.TimeToLive, false);
                    _characterStatImages[4].sprite = _durationItemImage;
                }
                else
                {
                    // Without a duration the last image and label are hidden, which is index 4
                    // when the arrays hold five entries.
                    _characterStatImages[_characterStatImages.Length - 1].enabled = false;
                    _statLabels[_statLabels.Length - 1].enabled = false;
                }
                break;

            // Other target types show no stats.
            default:
                for (int i = 0; i < _characterStatImages.Length; i++)
                {
                    _characterStatImages[i].enabled = false;
                }

                for (int i = 0; i < _buildingStatImages.Length; i++)
                {
                    _buildingStatImages[i].enabled = false;
                }

                for (int i = 0; i < _statLabels.Length; i++)
                {
                    _statLabels[i].enabled = false;
                }
                break;
        }
    }

    /// <summary>
    /// Hands _avatar to the slots present at this moment; slots added later get it through
    /// SetupInventorySlotPresenter.
    /// </summary>
    private void SetAvatar ()
    {
        // if avatar was not set by productEditor in inspector, spawn it from scene
        if (_avatar == null)
        {
            _avatar = MonoSingleton<AvatarHolderPresenter>.Instance.InventoryItemAvatar;
        }
        // With no avatar from either source, the slots keep whatever avatar they had.
        if (_avatar == null)
        { 
            return;
        }
        
        for (int i = 0; i < _slots.Count; i++)
        {
            _slots[i].SetAvatar(_avatar);
        }
    }

    /// <summary>
    /// Bounds on the magnitude of a slot-0 movement that hides the use panel.
    /// </summary>
    [SerializeField]
    private float _minDelta = 0.025f;
    [SerializeField]
    private float _maxDelta = 50f;
    /// <summary>
    /// Only movements whose magnitude lies between _minDelta and _maxDelta hide the visible use
    /// panel; smaller and larger ones are ignored.
    /// </summary>
    private void HandleOnSlotTransformChanged(Vector3 delta)
    {
        float magnitude = delta.magnitude;

        if(magnitude < _minDelta || magnitude > _maxDelta)
        {
            return;
        }
        
        if (_usePanelPresenter.IsVisible)
        {
            _usePanelPresenter.Hide();
        }
    }

    /// <summary>
    /// Reports whether the selected slot passes the scroll view's content-rect check with a 0.45
    /// threshold; false when nothing is selected or the slot has no RectTransform.
    /// </summary>
    private bool CheckIsSlotItemInContentRect()
    {
        if (_selectedInventorySlot == null || _selectedItem == null)
        {
            return false;
        }
        
        RectTransform selectedInventorySlotRectTransform = _selectedInventorySlot.transform.GetComponent<RectTransform>();

        if (selectedInventorySlotRectTransform == null)
        {
            return false;
        }
        
        return _customUiScrollView.CheckIsItemInContentRect(selectedInventorySlotRectTransform, true, 0.45f, false);
    }

    /// <summary>
    /// Return item with type = _activeTabType where Count value > 0 
    /// </summary>
    private List<Item> GetOwnItemByType()
    {
        List<Item> result = new List<Item>();

        // Requires _inventory to have been set by SetupOwnedItems.
        var ownItems = _inventory.OwnItems;
        for (int i = 0; i < ownItems.Count; i++)
        {
            var ownItem = ownItems[i];

            if (ownItem.Count.Value > 0 && ownItem.Type.Category == _activeTabType)
            {
                // BuildingEquipment is filtered only after SetBuildingType; an item stays if it
                // has any allowed buff type, and the break adds each item once.
                if (_buildingBuffTypes != null && ownItem.Type.Category == ItemCategories.BuildingEquipment)
                {
                    ICollection<BuffTypes> buffTypes = ownItem.Type.Buffs.Types;

                    foreach (BuffTypes type in _buildingBuffTypes)
                    {
                        if (buffTypes.Contains(type))
                        {
                            result.Add(ownItem);
                            break;
                        }
                    }
                }
                else
                {
                    result.Add(ownItem);
                }
            }
        }

        return result;
    }
}
