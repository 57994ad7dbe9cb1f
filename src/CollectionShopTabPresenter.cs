/*
 * Drives a shop window made of six subtabs (seeds, items, outfits, equipment, dead drops,
 * celebrities), each paired with one toggle. Turning a toggle on writes its ShopTabType into
 * CurrentTab. A change to CurrentTab refreshes the matching subtab and turns its toggle on, so
 * code that sets CurrentTab directly also updates the toggle row. Init must run before any toggle
 * or tab change: it initialises every subtab and toggle, then wires the toggle listeners and the
 * CurrentTab handler. UpdateState replays the current tab for callers that need a refresh without
 * a change of value.
 */
using System.Collections.Generic;
using static GameConstants.UI.CollectionWindow;
using UnityEngine;

public class CollectionShopTabPresenter : UIDataViewPresenter
{
    
    #region UI Components

    /// <summary>
    /// Three of these six fields share the ItemsShopWindowPresenter type and differ only in which
    /// toggle and ShopTabType they are paired with in CurrentTab_ValueChanged.
    /// </summary>
    [SerializeField] private SeedShopWindowPresenter _seedSubtab;
    [SerializeField] private CelebrityCollectionWindowPresenter _celebritySubtab;
    [SerializeField] private ShopDeadDropTabPresenter _deadDropSubtab;
    [SerializeField] private ItemsShopWindowPresenter _itemsSubtab;
    [SerializeField] private ItemsShopWindowPresenter _outfitSubtab;
    [SerializeField] private ItemsShopWindowPresenter _equipmentSubtab;

    [SerializeField] private InteractiveToggle _seedTabToggle;
    [SerializeField] private InteractiveToggle _itemsTabToggle;
    [SerializeField] private InteractiveToggle _outfitsTabToggle;
    [SerializeField] private InteractiveToggle _equipmentTabToggle;
    [SerializeField] private InteractiveToggle _celebritiesTabToggle;
    [SerializeField] private InteractiveToggle _deaddropTabToggle;

    #endregion

    /// <summary>
    /// The one selected-tab value. Both the toggle handlers and outside code write to it, and
    /// CurrentTab_ValueChanged reacts to it.
    /// </summary>
    private readonly Property<ShopTabType> _currentTab = new Property<ShopTabType>();

    /// <summary>
    /// Yields the items, outfits and equipment subtabs in that order, leaving out the other subtab
    /// types. The iterator body runs again on each enumeration.
    /// </summary>
    public IEnumerable<ItemsShopWindowPresenter> ItemPresenters
    {
        get
        {
            yield return _itemsSubtab;
            yield return _outfitSubtab;
            yield return _equipmentSubtab;
        }
    }

    public SeedShopWindowPresenter SeedsPresenter { get { return _seedSubtab; } }

    public Property<ShopTabType> CurrentTab
    {
        get { return _currentTab; }
    }

    public override void Init()
    {
        // Subtabs and toggles are initialised before any listener is attached, so a toggle's
        // Toggle is ready by the time AddListener reaches it.
        base.Init();

        _seedSubtab.Init();
        _celebritySubtab.Init();
        _deadDropSubtab.Init();
        _itemsSubtab.Init();
        _outfitSubtab.Init();
        _equipmentSubtab.Init();

        _seedTabToggle.Init();
        _itemsTabToggle.Init();
        _outfitsTabToggle.Init();
        _equipmentTabToggle.Init();
        _celebritiesTabToggle.Init();
        _deaddropTabToggle.Init();
        
        _seedTabToggle.Toggle.onValueChanged.AddListener(SeedToggle_ValueChanged);
        _itemsTabToggle.Toggle.onValueChanged.AddListener(ItemsToggle_ValueChanged);
        _outfitsTabToggle.Toggle.onValueChanged.AddListener(OutfitsToggle_ValueChanged);
        _equipmentTabToggle.Toggle.onValueChanged.AddListener(EquipmentToggle_ValueChanged);
        _celebritiesTabToggle.Toggle.onValueChanged.AddListener(Celebrities_ValueChanged);
        _deaddropTabToggle.Toggle.onValueChanged.AddListener(DeadDropToggle_ValueChanged);

        // Attached last, so nothing refreshes a subtab while the other parts are still being set
        // up.
        CurrentTab.ValueChanged += CurrentTab_ValueChanged;
    }

    /// <summary>
    /// The null checks use Unity's overloaded equality, which also treats an already destroyed
    /// toggle as null during scene teardown.
    /// </summary>
    void OnDestroy()
    {
        if (_seedTabToggle != null)
            _seedTabToggle.Toggle.onValueChanged.RemoveListener(SeedToggle_ValueChanged);
        
        if (_itemsTabToggle != null)
            _itemsTabToggle.Toggle.onValueChanged.RemoveListener(ItemsToggle_ValueChanged);
        
        if (_outfitsTabToggle != null)
            _outfitsTabToggle.Toggle.onValueChanged.RemoveListener(OutfitsToggle_ValueChanged);
        
        if (_equipmentTabToggle != null)
            _equipmentTabToggle.Toggle.onValueChanged.RemoveListener(EquipmentToggle_ValueChanged);
        
        if (_celebritiesTabToggle != null)
            _celebritiesTabToggle.Toggle.onValueChanged.RemoveListener(Celebrities_ValueChanged);
        
        if (_deaddropTabToggle != null)
            _deaddropTabToggle.Toggle.onValueChanged.RemoveListener(DeadDropToggle_ValueChanged);
    }

    public void UpdateState()
    {
        // Replays the handler with the value already stored, so the active subtab refreshes and
        // its toggle is synced even when CurrentTab has not changed.
        CurrentTab_ValueChanged(CurrentTab.Value);
    }

    private void SeedToggle_ValueChanged(bool value)
    {
        // Off events are ignored, so only switching a toggle on selects a tab, and a toggle that
        // is switched off never clears the selection.
        if (value)
            CurrentTab.Set(ShopTabType.Seeds);
    }

    private void ItemsToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(ShopTabType.Items);
    }

    private void OutfitsToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(ShopTabType.Outfits);
    }

    private void EquipmentToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(ShopTabType.Equipment);
    }

    private void DeadDropToggle_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(ShopTabType.DeadDrop);
    }

    private void Celebrities_ValueChanged(bool value)
    {
        if (value)
            CurrentTab.Set(ShopTabType.Celebrities);
    }

    /// <summary>
    /// Only the selected subtab is refreshed, each with UpdateState(false). A ShopTabType with no
    /// case here does nothing.
    /// </summary>
    private void CurrentTab_ValueChanged(ShopTabType type)
    {
        switch (type)
        {
            case ShopTabType.Seeds:
                _seedSubtab.UpdateState(false);
                // Setting isOn can fire this toggle's listener, which only sets CurrentTab to the
                // tab being handled now.
                _seedTabToggle.Toggle.isOn = true;
                break;

            case ShopTabType.Items:
                _itemsSubtab.UpdateState(false);
                _itemsTabToggle.Toggle.isOn = true;
                break;

            case ShopTabType.Outfits:
                _outfitSubtab.UpdateState(false);
                _outfitsTabToggle.Toggle.isOn = true;
                break;

            case ShopTabType.Equipment:
                _equipmentSubtab.UpdateState(false);
                _equipmentTabToggle.Toggle.isOn = true;
                break;

            case ShopTabType.DeadDrop:
                _deadDropSubtab.UpdateState(false);
                _deaddropTabToggle.Toggle.isOn = true;
                break;

            case ShopTabType.Celebrities:
                _celebritySubtab.UpdateState(false);
                _celebritiesTabToggle.Toggle.isOn = true;
                break;
        }
    }
}
