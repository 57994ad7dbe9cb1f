/*
 * Drives a building details window that fills its labels, progress bars and a fixed row of level
 * slots from a building presenter, and keeps the staff slots current by listening to the
 * building's staff collection. Show wires each slot's click, upgrade and item-change events and
 * the two remove panels to the handlers here. Hide unwires them, clears the slot items and drops
 * both the building and the game's selection. UpdateBuiding must run before any handler that reads
 * the building. Upgrades go through a confirmation alert, then a highlight animation on the chosen
 * slot, then a full refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using InventorySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoWindowPresenter : UIDataViewPresenter
{
    [SerializeField] private Text _nameLabel;
    [SerializeField] private Text _organizationNameLabel;
    [SerializeField] private UIProgressBarPresenter _permeabilityProgressBar;
    [SerializeField] private UIProgressBarPresenter _suspiciousnessProgressBar;
    /// <summary>
    /// One slot per level cell; slot i shows cell i, and the slot at index MaxCellsCount is the one
    /// that offers the next upgrade.
    /// </summary>
    [SerializeField] private BuildingLevelItemPresenter[] _unlockedContents;
    [SerializeField] private BuildingIconTypePresenter _iconTypePresenter;

    //remove item && staff
    [Header("Remove Buttons")]
    [SerializeField] private BuildingInfoItemRemovePanelPresenter _removeItemPanelPresenter;
    [SerializeField] private BuildingInfoStaffRemovePanelPresenter _removeStaffPanelPresenter;


    #region DataFields

    /// <summary>
    /// Building shown now; UpdateBuiding sets it, Hide clears it, and every handler that changes
    /// items, staff or level reads it.
    /// </summary>
    private BuildingPresenter _building;
    /// <summary>
    /// Slot whose upgrade was confirmed; it is kept until its highlight fade-in ends so the handler
    /// can be unsubscribed from it again.
    /// </summary>
    private BuildingLevelItemPresenter _highlightedPresenter;
    #endregion

    #region View Handling
    public override void Init()
    {
        base.Init();
        // Both remove panels are initialized with the window, before Show subscribes to their
        // events.
        _removeItemPanelPresenter.Init();
        _removeStaffPanelPresenter.Init();
    }

    public override void Show()
    {
        base.Show();
        for (int i = 0; i < _unlockedContents.Length; i++)
        {
            _unlockedContents[i].Show();
            // Handlers are added on each Show and removed in Hide, so a second Show without a Hide
            // in between would add every handler twice.
            _unlockedContents[i].ItemButton.Command().Clicked += OnItemClicked;
            _unlockedContents[i].StaffButton.Command().Clicked += OnStaffClicked;
            _unlockedContents[i].OnUpgradeButtonClicked += OnUpgradeClicked;
            _unlockedContents[i].ItemButton.ItemChanged += HandleOnItemChanged;
        }

        _removeItemPanelPresenter.OnItemRemoveEvent += HandleOnItemRemoveEvent;
        _removeStaffPanelPresenter.OnStaffRemoveEvent += HandleOnStaffRemoveEvent;
    }

    public override void Hide()
    {
        base.Hide();

        for (int i = 0; i < _unlockedContents.Length; i++)
        {
            _unlockedContents[i].ItemButton.Command().Clicked -= OnItemClicked;
            _unlockedContents[i].StaffButton.Command().Clicked -= OnStaffClicked;
            _unlockedContents[i].OnUpgradeButtonClicked -= OnUpgradeClicked;
            _unlockedContents[i].ItemButton.ItemChanged -= HandleOnItemChanged;
            _unlockedContents[i].Hide();
        }

        // Items are cleared only after ItemChanged is unsubscribed, so clearing the view does not
        // reach HandleOnItemChanged and strip items from the building.
        for (int i = 0; i < _unlockedContents.Length; i++)
        {
            _unlockedContents[i].ItemButton.SetItem(null);
        }

        _removeItemPanelPresenter.OnItemRemoveEvent -= HandleOnItemRemoveEvent;
        _removeStaffPanelPresenter.OnStaffRemoveEvent -= HandleOnStaffRemoveEvent;
        _removeItemPanelPresenter.Hide();
        _removeStaffPanelPresenter.Hide();

        // Dropping the building also clears the game's selection, so closing the window deselects
        // the building.
        if (_building != null)
        {
            if (_building.Controller.Staff != null) _building.Controller.Staff.CollectionChanged -= StaffCollectionChanged;

            _building = null;
            Game.Controller.Select(null);
        }
    }
    #endregion

    #region PublicAPI
    public void SetOrganizationName(string organizationName)
    {
        _organizationNameLabel.text = organizationName;
    }

    public void UpdateBuiding(BuildingPresenter building)
    {
        _building = building;
        _nameLabel.text = building.DisplayName;
        _organizationNameLabel.text = building.Corporation;
        _iconTypePresenter.SetBuildingType(building.Controller.Type.Type);
        // Footfall and suspicion are divided by 10, so a value of 7 sets the bar to 0.7.
        _permeabilityProgressBar.SetProgress(building.Footfall / 10f);
        _suspiciousnessProgressBar.SetProgress(building.Suspicion / 10f);

        // Slots below MaxCellsCount are open; the bound on the array length stops the loop if the
        // building has more cells than there are slots.
        for (int i = 0; i < _building.MaxCellsCount && i < _unlockedContents.Length; i++)
        {
            _unlockedContents[i].SetState(GameConstants.BuildingConstants.BuildingSlotState.Open);
        }

        // With MaxCellsCount 3 and 5 slots, slot 3 becomes the unlock slot showing the upgrade
        // price and slot 4 is locked, and both lose any staff shown; with 5 or more cells this
        // loop does not run.
        for (int i = building.MaxCellsCount; i < _unlockedContents.Length; i++)
        {
            if (i == building.MaxCellsCount)
            {
                _unlockedContents[i].SetStaff(null);
                _unlockedContents[i].SetState(GameConstants.BuildingConstants.BuildingSlotState.Unlock);
                _unlockedContents[i].SetUpgradePrice(building.UpgradePrice);
            }
            else
            {
                _unlockedContents[i].SetStaff(null);
                _unlockedContents[i].SetState(GameConstants.BuildingConstants.BuildingSlotState.Lock);
            }
        }

        // Removing before adding keeps a single subscription when the same building is shown
        // again.
        _building.Controller.Staff.CollectionChanged -= StaffCollectionChanged;
        _building.Controller.Staff.CollectionChanged += StaffCollectionChanged;

        // Staff and items are placed before selections are cleared and the remove panels hidden.
        UpdateStaffList();
        UpdateItemsList();

        DeselectAllButtons();
        _removeItemPanelPresenter.Hide();
        _removeStaffPanelPresenter.Hide();
    }

    #endregion

    #region Event Handlers

    private void UpdateStaffList()
    {
        // Open slots are emptied first, then the staff collection is laid out in order, so the
        // n-th entry goes to slot n.
        for (int i = 0; i < _building.MaxCellsCount && i < _unlockedContents.Length; i++)
            _unlockedContents[i].SetStaff(null);

        var slotIndex = 0;
        foreach (var staffEmployee in _building.Controller.Staff)
        {
            if (slotIndex >= _unlockedContents.Length || slotIndex >= _building.MaxCellsCount) break;

            // A null entry leaves its slot empty but still uses up a slot index; entries past the
            // open cells or the array are ignored.
            if (staffEmployee != null)
            {
                HumanPresenter staff = ViewController.Instance.HumanPoolPresenter.FindPresenter(staffEmployee.Human);
                _unlockedContents[slotIndex].SetStaff(staff);
            }

            slotIndex++;
        }

        // A staff button left selected on a slot that just lost its staff is deselected and the
        // staff remove panel closed, so the panel does not stay on an empty slot.
        for (int i = 0; i < _building.MaxCellsCount && i < _unlockedContents.Length; i++)
        {
            if (_unlockedContents[i].StaffButton.IsSelected && _unlockedContents[i].StaffButton.AssignedStaff == null)
            {
                _unlockedContents[i].StaffButton.SetSelected(false);
                _removeStaffPanelPresenter.Hide();
            }
        }
    }

    private void UpdateItemsList()
    {
        // Places the building's items into slots in list order, up to the open cells; slots beyond
        // the end of the item list are not touched here.
        var slotIndex = 0;
        foreach (var item in _building.Controller.Items)
        {
            if (slotIndex >= _unlockedContents.Length || slotIndex >= _building.MaxCellsCount) break;
            _unlockedContents[slotIndex].SetItem(item);
            slotIndex++;
        }
    }

    void StaffCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateStaffList();
    }

    void OnItemClicked(ViewPresenter button)
    {
        var buildingPresenter = button as BuildingInfoItemButtonPresenter;

        DeselectAllButtons(exceptBuilding: buildingPresenter);
        _removeStaffPanelPresenter.Hide();

        // Clicking an unselected slot that holds an item selects it and attaches the item remove
        // panel; clicking a selected or empty slot deselects it and hides the panel.
        if (!buildingPresenter.IsSelected && buildingPresenter.Item != null)
        {
            _removeItemPanelPresenter.AttachToBuildingInfoItemButtonPresenter(buildingPresenter);
            buildingPresenter.SetSelected(true);
        }
        else
        {
            buildingPresenter.SetSelected(false);
            _removeItemPanelPresenter.Hide();
        }

        // Whatever the selection outcome, the inventory window is asked to open on the building
        // equipment tab for this building type, with the clicked button as the item owner.
        var dict = new Hashtable();
        dict.Add("IItemOwnerKey", new List<IItemOwner> { button as IItemOwner });
        dict.Add("TabKey", ItemCategories.BuildingEquipment);
        dict.Add("BuildingType", _building.Controller.Type.Type);

        var notification = new NotificationScripts.Notification(this, dict);
        NotificationScripts.NotificationCenter.Instance.PostNotification("InventoryWindowShouldBeOpenedNotification", notification);
    }

    void OnStaffClicked(ViewPresenter button)
    {
        var staffButton = button as BuildingInfoStaffButtonPresenter;
        DeselectAllButtons(exceptStaff: staffButton);
        _removeItemPanelPresenter.Hide();

        // The slot index comes from GetStaffSlot and is -1 when the button is not in the slot
        // array.
        var dict = new Hashtable();
        var staffSlot = GetStaffSlot(staffButton);
        dict.Add("StaffSlotKey", staffSlot);

        var notification = new NotificationScripts.Notification(this, dict);
        NotificationScripts.NotificationCenter.Instance.PostNotification("HandleStaffWindowOpen", notification);

        // Same toggle as for items: an unselected slot with staff gets selected and the staff
        // remove panel, anything else is deselected and the panel hidden.
        if (!staffButton.IsSelected && staffButton.GetStaff() != null)
        {
            _removeStaffPanelPresenter.AttachToBuildingInfoStaffButtonPresenter(staffButton);
            staffButton.SetSelected(true);
        }
        else
        {
            staffButton.SetSelected(false);
            _removeStaffPanelPresenter.Hide();
        }
    }

    void OnUpgradeClicked(BuildingLevelItemPresenter presenter)
    {
        // Nothing happens with no building shown or when the controller reports it cannot upgrade;
        // otherwise only the Sure button of the alert acts.
        if (_building != null && _building.Controller.IsCanUpgrade())
        {
            _highlightedPresenter = presenter;
            var alertHeader = "Alert";
            var body = string.Format("Are you sure you want to upgrade the building for {0} dollars?", _building.Controller.UpgradePrice);
            var localAlert = new AlertWindowController(WindowsPool.Instance);

            localAlert.ShowAlert(alertHeader, body, UpgradeAlert_Sure, null, BaseAlertController.AlertType.BtnSureNo);
        }
    }

    void UpgradeAlert_Sure()
    {
        // The upgrade is applied at once, while the window refresh waits for the slot's highlight
        // fade-in to end.
        _building.Controller.Upgrade();

        if (_highlightedPresenter != null)
        {
            // Removing before adding keeps one subscription if the upgrade is confirmed more than
            // once for the same slot.
            _highlightedPresenter.OnHighlightFadeInAnimationEnd -= OnHighlightFadeInAnimationEnd;
        }
        _highlightedPresenter.OnHighlightFadeInAnimationEnd += OnHighlightFadeInAnimationEnd;
        _highlightedPresenter.StartHighlightAnimation();
    }

    void OnHighlightFadeInAnimationEnd()
    {
        // The refresh shows the new level's slots, then the handler is unsubscribed and the slot
        // forgotten.
        if (_building != null)
        {
            UpdateBuiding(_building);
        }
        if (_highlightedPresenter != null)
        {
            _highlightedPresenter.OnHighlightFadeInAnimationEnd -= OnHighlightFadeInAnimationEnd;
            _highlightedPresenter = null;
        }
    }

    /// <summary>
    /// Deselects the item and staff buttons on every slot, skipping only the button passed in so
    /// the click handler can toggle that one itself.
    /// </summary>
    private void DeselectAllButtons(BuildingInfoItemButtonPresenter exceptBuilding = null, BuildingInfoStaffButtonPresenter exceptStaff = null)
    {
        for (int i = 0; i < _unlockedContents.Length; i++)
        {
            if (exceptBuilding == null || exceptBuilding != _unlockedContents[i].ItemButton)
            {
                _unlockedContents[i].ItemButton.SetSelected(false);
            }

            if (exceptStaff == null || exceptStaff != _unlockedContents[i].StaffButton)
                _unlockedContents[i].StaffButton.SetSelected(false);
        }
    }

    private void ShowRemoveItemAlert(Action onOkAction)
    {
        string alertHeader = "Warning";
        string body = "Removing this item will discard its effect. Do you want to remove it?";
        AlertWindowController windowController = new AlertWindowController(WindowsPool.Instance);
        BaseAlertController.AlertType type = BaseAlertController.AlertType.BtnNoYesRed;
        // The first callback is null and onOkAction is the second, so only the second alert button
        // runs the removal.
        windowController.ShowAlert(alertHeader, body, null, () => { onOkAction(); }, type);
    }

    void HandleOnItemChanged(AppliedItem oldItem, AppliedItem newItem)
    {
        // The old item leaves the building and, when it is not Usable, its type goes back into the
        // user's inventory.
        if (oldItem != null)
        {
            _building.Controller.RemoveItem(oldItem);
            
            if (!oldItem.Usable)
            {
                Game.Controller.User.Inventory.Add(oldItem.Type);
            }
        }

        if (newItem != null)
        {
            // GetItemSlot finds the slot by comparing each button's item, so this gives a real
            // index only if the button already holds newItem when the event fires, and -1
            // otherwise.
            var slot = GetItemSlot(newItem);
            _building.Controller.AddItem(newItem, slot);
        }

        // Any selection or open remove panel is cleared after an item change.
        DeactivateViews();
    }

    //gameplay
    int GetItemSlot(AppliedItem newItem)
    {
        // Uses Equals on each slot's item, so the first slot holding an equal item wins; returns
        // -1 with a warning if none matches.
        for (var i = 0; i < _unlockedContents.Length; i++)
        {
            var item = _unlockedContents[i].ItemButton.Item;
            
            if (item != null && item.Equals(newItem))
                return i;
        }

        Debug.LogWarning("Cann't find slot for Item: " + newItem.Type.Id);
        return -1;
    }

    int GetStaffSlot(BuildingInfoStaffButtonPresenter button)
    {
        // Returns the index of the slot whose staff button equals the given one, or -1 with a
        // warning.
        for (var i = 0; i < _unlockedContents.Length; i++)
            if (_unlockedContents[i].StaffButton.Equals(button))
                return i;

        Debug.LogWarning("Cann't find slot for Button: " + button.gameObject.name);
        return -1;
    }

    void DeactivateViews()
    {
        DeselectAllButtons();
        _removeItemPanelPresenter.Hide();
        _removeStaffPanelPresenter.Hide();
    }

    void HandleOnItemRemoveEvent(IItemOwner itemOwner)
    {
        // Removal waits for the warning alert; confirming closes selections and panels, then
        // clears the owner's item.
        ShowRemoveItemAlert(() =>
        {
            DeactivateViews();
            itemOwner.SetItem(null);
        });
    }

    void HandleOnStaffRemoveEvent(HumanPresenter staff, BuildingInfoStaffButtonPresenter staffPresenter)
    {
        // Staff removal needs no confirmation: the slot is cleared at once.
        DeselectAllButtons();
        _removeItemPanelPresenter.Hide();
        _removeStaffPanelPresenter.Hide();
        staffPresenter.SetStaff(null);
        
        // Only the first employee whose Human matches the presenter's controller is removed.
        foreach (IEmployee employee in _building.Staff)
        {
            
            if (employee.Human == staff.Controller)
            {
                _building.Controller.RemoveEmployee(employee);
                break;
            }
        }
    }
    #endregion

    public void SetUpdatePrice(int price)
    {
        // The level value is used as the slot index that receives the price.
        var level = _building.Controller.Level.Value;
        _unlockedContents[level].SetUpgradePrice(price);
    }
}
