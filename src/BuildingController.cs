/*
 * Runs the game logic for one city building. Create builds the controller and Init restores its
 * level, staff capacity, applied items, staff and behaviour from a saved BuildingState,
 * subscribing to events that DeInit later removes, so each Init must be paired with a DeInit.
 * Level changes update the bought flag and the staff cell count. Staff and item collection changes
 * recompute the building's buffs, and staff changes are also posted on the global message bus.
 * Upgrade covers both the first purchase, which may first show a confirmation alert for shops, and
 * later paid upgrades. GetState copies the current values into a new BuildingState for saving.
 */
using Analytics;
using Content.Building;
using Core.Messaging;
using DependecyInjection;
using DeliverySystem;
using InventorySystem;
using InventorySystem.Models;
using PurchaseSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using UnityEngine;

/// <summary>
/// Contract for a city building controller: identity, pricing, level, staff and item slots, buffs
/// and purchase or upgrade operations.
/// </summary>
public interface IBuildingController : IController<BuildingState, BuildingType, BuildingsStatsData>, IStateOwner<BuildingState>, IPausable, IDeInitializable, ILockableObject<int>, IPricePurchasable, ISelectable
{
    string Id { get; }
    IBuildingBehaviourController Behaviour { get; }
    bool HasDefaultBehavior { get; }
    string DisplayName { get; }
    string Corporation { get; }
    int InitialPrice { get; }
    int ActualUpdatePrice { get; set; }
    int UpgradePrice { get; }
    float Footfall { get; }
    float Suspicion { get; }
    IReadOnlyProperty<bool, IBuildingController> IsBought { get; }
    IReadOnlyProperty<int> CellsCount { get; }
    IReadOnlyProperty<int> Level { get; }
    BuildingType Type { get; }
    IReadOnlyBuffs Buffs { get; }
    IReadonlySlotCollection<AppliedItem> Items { get; }
    IReadonlySlotCollection<IEmployee> Staff { get; }
    IntProperty UnlockLevel { get; }
    Property<GameConstants.BuildingConstants.BuildingLook> Look { get; }
    bool IsLockedByType { get; set; }
    BuildingsStatsData GetStatsData();
    bool IsCanUpgrade();
    void Upgrade();
    void SetPrice(int price);
    bool AddEmployee(IEmployee employee, int slot = -1);
    void RemoveEmployee(IEmployee employee);
    bool ContainsEmployee(IEmployee employee);
    bool ContainsEmployee(IHuman human);
    void AddItem(AppliedItem item, int slot);
    void RemoveItem(AppliedItem item);
}

/// <summary>
/// Instances come only from Create, because the constructor is private.
/// </summary>
public class BuildingController : IBuildingController, ISelectable
{

    private readonly BoolProperty _isLocked = new BoolProperty();
    private readonly IntProperty _cellsCount = new IntProperty();
    private readonly IntProperty _unlockLevel = new IntProperty();
    private readonly Property<GameConstants.BuildingConstants.BuildingLook> _look = new Property<GameConstants.BuildingConstants.BuildingLook>();
    private readonly Property<bool> _isSelected = new Property<bool>();

    /// <summary>
    /// Built in the constructor rather than at the declaration because it needs this controller as
    /// its owner.
    /// </summary>
    private readonly BoolProperty<IBuildingController> _isBought;
    private readonly IntProperty _level = new IntProperty();

    /// <summary>
    /// Both slot collections have three slots. CellsCount, not this size, limits how many employees
    /// AddEmployee accepts.
    /// </summary>
    private readonly SlotCollection<AppliedItem> _items = new SlotCollection<AppliedItem>(3);
    private readonly SlotCollection<IEmployee> _staff = new SlotCollection<IEmployee>(3);

    private BuildingsStatsData _statsData;
    private BuildingType _type;

    private Buffs _buffs;

    private int _actualUpdatePrice;

    private BuildingController()
    {
        _isBought = new BoolProperty<IBuildingController>(this);
    }

    #region IPricePurchasable

    /// <summary>
    /// The wallet reads this price when buying, so each purchase costs UpgradePrice for the current
    /// level.
    /// </summary>
    float IPricePurchasable.Price
    {
        get { return UpgradePrice; }
    }

    #endregion //IPricePurchasable

    #region IController implementation

    public string Id
    {
        get { return _type.Id; }
    }

    public IBuildingBehaviourController Behaviour { get; private set; }

    public bool HasDefaultBehavior
    {
        get
        {
            return Behaviour is BuildingDefaultBehaviourController;
        }
    }

    public string DisplayName
    {
        get { return _type.DisplayName; }
    }

    public string Corporation
    {
        get { return _type.Corporation; }
    }

    public int InitialPrice { get; private set; }
    public int ActualUpdatePrice
    {
        get { return _actualUpdatePrice; }
        // Stores the scaled value, so reading it back gives the assigned value times the
        // coefficient for the next level, not the raw value.
        set { _actualUpdatePrice = CalculatePrice(value); }
    }

    public int UpgradePrice
    {
        get
        {
            int price = InitialPrice;
            return CalculatePrice(price);
        }
    }

    /// <summary>
    /// Scales a base price by the coefficient for the next level (current level plus one). For
    /// example, at level 0 with coefficients [1, 1.25, 2], a price of 1000 becomes (int)(1000 *
    /// 1.25) = 1250. With those three entries, level 2 maps to index 3, which is out of range, so
    /// the result is int.MaxValue and no further upgrade can be afforded.
    /// </summary>
    private int CalculatePrice(int price)
    {
        int level = Level.Value + 1;
        List<float> buildingUpgradePriceKoefs = Game.Controller.StaticData.City.BuildingUpgradePriceKoefs;
        return (level >= 0 && level < buildingUpgradePriceKoefs.Count) ?
                (int)(price * buildingUpgradePriceKoefs[level]) :
                int.MaxValue;
    }

    public float Footfall { get; private set; }

    public float Suspicion { get; private set; }

    public IReadOnlyProperty<bool, IBuildingController> IsBought
    {
        get { return _isBought; }
    }

    public IReadOnlyProperty<int> CellsCount
    {
        get { return _cellsCount; }
    }

    public IReadOnlyProperty<int> Level
    {
        get { return _level; }
    }

    public BuildingType Type
    {
        get { return _type; }
    }

    public IReadOnlyBuffs Buffs
    {
        get { return _buffs; }
    }

    public IReadonlySlotCollection<AppliedItem> Items
    {
        get { return _items; }
    }

    public IReadonlySlotCollection<IEmployee> Staff
    {
        get { return _staff; }
    }

    public IntProperty UnlockLevel
    {
        get { return _unlockLevel; }
    }

    /// <summary>
    /// Does not sve. Set it each time on next init
    /// </summary>
    public Property<GameConstants.BuildingConstants.BuildingLook> Look
    {
        get { return _look; }
    }

    public IReadOnlyProperty<bool> IsSelected
    {
        get { return _isSelected; }
    }

    /// <summary>
    /// Locked by type which is allowed
    /// </summary>
    public bool IsLockedByType { get; set; }

    public IReadOnlyProperty<bool> IsLocked
    {
        get { return _isLocked; }
    }

    #endregion //IController implementation

    #region IPurchasable implementation

    public string ProductId
    {
        get { return Id; }
    }

    #endregion //IPurchasable implementation

    /// <summary>
    /// Null arguments are replaced with empty defaults. The level handler is subscribed before the
    /// saved level is set, and the slot handlers are subscribed before items and staff are
    /// restored, so the restored contents go through the same buff and message handling as live
    /// changes.
    /// </summary>
    public void Init(BuildingState state, BuildingType type, BuildingsStatsData statsData)
    {
        state = state ?? new BuildingState();
        _statsData = statsData ?? new BuildingsStatsData();
        _type = type ?? new BuildingType();

        _level.ValueChanged += Level_ValueChanged;
        _level.Set(state.Level, false);
        _staff.CollectionChanged += Staff_CollectionChanged;
        _items.CollectionChanged += Items_CollectionChanged;

        // Always set one level. Patch for first release
        if (state.IsBought && _level.Value == 0)
            _level.Set(1, false);

        // Called directly so CellsCount matches the restored level even if Set above did not
        // notify.
        UpdateSlotsCount(_level.Value);

        UnlockLevel.Set(_type.UnlockLevel, false);

        _buffs = new Buffs(state.Buffs);

        // Init items
        var inventory = DependencyResolver<IInventoryController>.Resolve();
        // Bounded by both the saved list and the three slots; extra saved entries are dropped. The
        // index is kept, so each item returns to its saved slot. Null, unrestorable, expired and
        // non-assignable items leave their slot empty.
        for (int i = 0; i < state.AppliedItems.Count && i < _items.Count; i++)
        {
            var itemState = state.AppliedItems[i];
            if (itemState == null)
                continue;

            var item = AppliedItem.Restore(itemState, inventory);
            if (item == null)
            {
                Logger.Error.Log(this, "Could not restore Item, state = " + itemState);
                continue;
            }

            if (item.Expired)
                continue;

            if (!item.Type.Assignment.CanAssignToBuilding)
                continue;

            AddItem(item, i);
        }

        // Init staff
        var employeesCtrl = DependencyResolver<IEmployeesController>.Resolve();
        // Staff ids are restored by slot index. Buildings that can be bought look them up among
        // the player's employees; other buildings look them up among city employees. Missing ids
        // are logged, and their slot stays empty.
        for (int i = 0; i < state.StaffIds.Count && i < _staff.Count; i++)
        {
            var staffHumanId = state.StaffIds[i];
            if (string.IsNullOrEmpty(staffHumanId))
                continue;

            var emp = Type.CanBeBought ? employeesCtrl.GetEmployee(staffHumanId) : employeesCtrl.GetCityEmployee(staffHumanId);

            if (emp == null)
            {
                Logger.Error.LogFormat(this, "Failed to restore staff, humanId = {0}", staffHumanId);
                continue;
            }
            emp.Human.Intelligence.Changed += UpdateBuffs;
            emp.Human.Charisma.Changed += UpdateBuffs;
            _staff.Set(i, emp);
        }
        // When an employee leaves the global list, OnEmployeesCollectionChanged also removes them
        // from this building.
        employeesCtrl.Employees.CollectionChanged += OnEmployeesCollectionChanged;

        // Footfall and suspicion are computed once here from the type and stats. InitialPrice is
        // reset to the type's price, which replaces any earlier SetPrice value.
        var calculator = new BuildingsPropertiesCalculator(_type, _statsData);
        Footfall = calculator.CalculateFootfall();
        Suspicion = calculator.CalculateSuspicion();
        InitialPrice = _type.Price;

        // Init Behaviour
        Behaviour = state.BehaviourState.CreateController(this);
    }

    /// <summary>
    /// Undoes the subscriptions made in Init and by the staff handler. Behaviour is cleared
    /// afterwards, so GetState, which calls Behaviour.GetState, must run before DeInit.
    /// </summary>
    public void DeInit()
    {
        _level.ValueChanged -= Level_ValueChanged;
        _staff.CollectionChanged -= Staff_CollectionChanged;
        _items.CollectionChanged -= Items_CollectionChanged;
        foreach (var staff in _staff.EnumerateValues())
        {
            staff.Human.Intelligence.Changed -= UpdateBuffs;
            staff.Human.Charisma.Changed -= UpdateBuffs;
        }
        var employeesCtrl = DependencyResolver<IEmployeesController>.Resolve();
        employeesCtrl.Employees.CollectionChanged -= OnEmployeesCollectionChanged;

        Behaviour.DeInit();
        Behaviour = null;
    }

    /// <summary>
    /// Staff and item lists keep one entry per slot, with null for empty slots, so Init can restore
    /// each entry to the same index.
    /// </summary>
    public BuildingState GetState()
    {
        var state = new BuildingState
        {
            TypeId = Id,
            IsBought = IsBought.Value,
            Level = Level.Value,
            StaffIds = GetStaffState(),
            Buffs = _buffs.GetState(),
            AppliedItems = GetAppliedItemsState(),
            BehaviourState = Behaviour.GetState()
        };
        return state;
    }
    #region Events

    public BuildingsStatsData GetStatsData()
    {
        return _statsData;
    }

    /// <summary>
    /// The wallet check uses this object's IPricePurchasable.Price, which is UpgradePrice.
    /// </summary>
    public bool IsCanUpgrade()
    {
        return Game.Controller.User.Wallet.IsCanBuyWithHandleErrors(this, 1);
    }

    /// <summary>
    /// Level 0 means not yet purchased: this path throws if the building is already bought or
    /// locked. For a shop that meets the alert condition, payment waits for the Yes answer in the
    /// alert. At higher levels, the price is captured before the level rises, because UpgradePrice
    /// depends on Level; the animation then receives the amount actually paid.
    /// </summary>
    public void Upgrade()
    {
        int userLevel = _level.Value;
        if (userLevel == 0)
        {
            if (IsBought.Value)
                throw new InvalidOperationException("Building has been bought already");

            if (_isLocked.Value)
                throw new InvalidOperationException("Cannot buy locked building");

            if (Type.Type == GameConstants.BuildingConstants.BuildingType.Sell &&
                IsNeedToShowBuiyngSellAlert())
            {
                ShowBuyingSellWithoutWarehouseAllert();
            }
            else
            {
                OnSuccessfulBuildingsBuy();
            }
        }
        else
        {
            int beforeBuyPrice = UpgradePrice;
            var result = Game.Controller.User.Wallet.BuyAndHandleErrors(this, 1);
            if (!result)
                return;

            _level.Set(_level.Value + 1, false);
            var unlockController = LevelUnlockedWindowController.Create();
            unlockController.Show(_level.Value);

            var buildingView = ViewController.Instance.CityPresenter.GetBuildingForID(Type.Id);
            buildingView.PlayUpgradeAnimation(beforeBuyPrice);
            Messaging.GlobalMessageBus.Post(this, new BuildingUpgradeMessage(this));
        }
    }

    /// <summary>
    /// Negative prices are clamped to 0. Init later overwrites this with the type's price.
    /// </summary>
    public void SetPrice(int price)
    {
        InitialPrice = Mathf.Max(0, price);
    }

    public override string ToString()
    {
        return "[B] " + Id;
    }

    /// <summary>
    /// A bought building is never locked. Otherwise it is locked by type, or while the user level
    /// is below the type's unlock level; for example, an unlock level of 5 with a user level of 3
    /// gives locked.
    /// </summary>
    public void TryUnlock(int userLevel)
    {
        _isLocked.Set(!IsBought.Value && (IsLockedByType ||  userLevel < _type.UnlockLevel));
    }

    /// <summary>
    /// Returns false if the employee is already here, if the filled slots already reach CellsCount,
    /// or, when slot is -1, if no slot is empty. With slot -1 the first empty slot is used. An
    /// explicit slot is passed straight to Set.
    /// </summary>
    public bool AddEmployee(IEmployee employee, int slot = -1)
    {
        if (ContainsEmployee(employee))
            return false;

        if (Staff.EnumerateValues().ToList().Count >= CellsCount.Value)
            return false;

        if (slot == -1)
        {
            for (int i = 0; i < _staff.Count; i++)
            {
                if (_staff[i] == null)
                {
                    _staff.Set(i, employee);
                    return true;
                }
            }
            return false;
        }

        _staff.Set(slot, employee);
        return true;
    }

    public void RemoveEmployee(IEmployee employee)
    {
        var index = _staff.IndexOf(employee);
        _staff.Reset(index);
    }

    public bool ContainsEmployee(IEmployee employee)
    {
        return _staff.Contains(employee);
    }

    /// <summary>
    /// Matches by Human reference, for callers that hold a human rather than an employee.
    /// </summary>
    public bool ContainsEmployee(IHuman human)
    {
        foreach (var emp in _staff)
        {
            if (emp != null && emp.Human == human)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A usable item that has expired is not added. A live usable item starts its use and removes
    /// itself through RemoveItem when EndedUse fires. Non-usable items are stored as they are.
    /// </summary>
    public void AddItem(AppliedItem item, int slot)
    {
        if (item.Usable)
        {
            if (item.Expired)
                return;
            item.StartUse();
            item.EndedUse += RemoveItem;
        }
        _items.Set(slot, item);
    }

    /// <summary>
    /// Clears the item's slot and drops the EndedUse subscription added in AddItem.
    /// </summary>
    public void RemoveItem(AppliedItem item)
    {
        var index = _items.IndexOf(item);
        _items.Reset(index);
        item.EndedUse -= RemoveItem;
    }

    #endregion //Events

    #region Other methods

    /// <summary>
    /// Only buildings that can be bought derive the bought flag from level, where any level above 0
    /// means bought. The staff cell count follows the level for every building.
    /// </summary>
    private void Level_ValueChanged(int level)
    {
        if (Type.CanBeBought)
            _isBought.Set(level > 0);
        UpdateSlotsCount(level);
    }

    /// <summary>
    /// Reads the maximum staff count for the level from static city data. If the type has no
    /// behaviour entry, CellsCount keeps its previous value, which starts at 0, so AddEmployee
    /// refuses everyone.
    /// </summary>
    private void UpdateSlotsCount(int level)
    {
        var boubleType = Game.Controller.StaticData.City.GetBuildingBehaviour(Type);
        if (boubleType != null)
        {
            var boubleBehaviourInfo = boubleType.GetLevelInfo(level);
            _cellsCount.Set(boubleBehaviourInfo.MaxStaffCount);
        }
    }

    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateBuffs();
    }

    /// <summary>
    /// Buffs are recomputed on every change. For Add and Remove actions, the handler also
    /// subscribes to or unsubscribes from each employee's Intelligence and Charisma changes, so
    /// stat changes keep the buffs current. A StaffChangedMessage is posted for every action.
    /// </summary>
    private void Staff_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateBuffs();
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (IEmployee emp in e.NewItems)
            {
                emp.Human.Intelligence.Changed += UpdateBuffs;
                emp.Human.Charisma.Changed += UpdateBuffs;
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (IEmployee emp in e.OldItems)
            {
                emp.Human.Intelligence.Changed -= UpdateBuffs;
                emp.Human.Charisma.Changed -= UpdateBuffs;
            }
        }

        var staffChangedMessage = new StaffChangedMessage(e);
        Messaging.GlobalMessageBus.Post(this, staffChangedMessage);
    }

    /// <summary>
    /// Only removals from the global employee list matter here; matching employees are cleared from
    /// their slot.
    /// </summary>
    private void OnEmployeesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action != NotifyCollectionChangedAction.Remove)
            return;

        for (int i = 0; i < e.OldItems.Count; i++)
        {
            var emp = e.OldItems[i] as IEmployee;
            if (emp != null && _staff.Contains(emp))
                RemoveEmployee(emp);
        }
    }

    /// <summary>
    /// Rebuilds every building buff from current staff and items. For example, staff with
    /// intelligence 7 and 6 give floor(13 / 5) = 2 for the success bonus, and charisma 3 and 4 give
    /// floor(7 / 2) * 0.01 = 0.03 for the charisma bonus.
    /// </summary>
    private void UpdateBuffs()
    {
        const float defaultIntelegencePart = 5;
        const float defaultCharismaPart = 2;
        const float oneProcent = .01f;

        float sumIntelegence = 0;
        float sumCharism = 0;
        foreach (var employee in Staff.EnumerateValues())
        {
            if (employee != null)
            {
                sumCharism += employee.Human.Charisma.Value;
                sumIntelegence += employee.Human.Intelligence.Value;
            }
        }

        _buffs[GameConstants.BuffTypes.Building_SuccesfulBonus] =
            Mathf.Floor(sumIntelegence / defaultIntelegencePart);

        _buffs[GameConstants.BuffTypes.Building_CharismaBonus] =
            (Mathf.Floor(sumCharism / defaultCharismaPart) * oneProcent);
        // The sale bonus starts at 0, and the grow speed starts at total staff intelligence times
        // the per-intelligence constant. Each applied item's type buffs may then adjust both
        // values in place.
        float saleBonus = 0;
        var growSupeedBuff = 0f;
        growSupeedBuff += sumIntelegence * GameConstants.BuildingConstants.GrowBonusPerStaffIntelligence;
        foreach (var item in Items.EnumerateValues())
        {
            item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_SaleBonus, ref saleBonus);
            item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_GrowSpeedBuff, ref growSupeedBuff);
        }

        _buffs[GameConstants.BuffTypes.Item_SaleBonus] = saleBonus;
        _buffs[GameConstants.BuffTypes.Item_GrowSpeedBuff] = growSupeedBuff;

    }

    /// <summary>
    /// Keeps a null for each empty slot so the list stays aligned with slot indexes.
    /// </summary>
    private List<AppliedItemState> GetAppliedItemsState()
    {
        var state = new List<AppliedItemState>();
        for (int i = 0; i < Items.Count; i++)
        {
            var item = Items[i];
            var itemState = item != null ? item.GetState() : null;
            state.Add(itemState);
        }
        return state;
    }
    /// <summary>
    /// Saves each employee's human id, which Init uses to look the employee up again.
    /// </summary>
    private List<string> GetStaffState()
    {
        var state = new List<string>();
        for (int i = 0; i < Staff.Count; i++)
        {
            var emp = Staff[i];
            var itemId = emp != null ? emp.Human.Id : null;
            state.Add(itemId);
        }
        return state;
    }

    /// <summary>
    /// Nothing happens on pause. Resume continues every non-expired applied item.
    /// </summary>
    public void Pause()
    {
    }

    public void Resume()
    {
        // The values are copied first, so removals triggered through EndedUse during the loop do
        // not change the collection being enumerated.
        foreach (var item in Items.EnumerateValues().ToList())
        {
            if (!item.Expired)
                item.ContinueUse();
        }
    }
    #endregion Other methods

    /// <summary>
    /// The only way to obtain an instance: it constructs the controller and runs Init once.
    /// </summary>
    public static BuildingController Create(BuildingState state, BuildingType type, BuildingsStatsData statsData)
    {
        var ctrl = new BuildingController();
        ctrl.Init(state, type, statsData);
        return ctrl;
    }

    public void Select(bool value)
    {
        _isSelected.Set(value);
    }

    #region BuildingSellAlertLogic

    /// <summary>
    /// Returns false if the player owns no shop, or if any owned warehouse has a conveyor in the
    /// NoDeliveryLink state. Returns true if the player owns a shop but no warehouse, or if owned
    /// warehouses have no conveyor in that state. Warehouses whose behaviour is not a
    /// WarehouseBehaviourController add no conveyors.
    /// </summary>
    private bool IsNeedToShowBuiyngSellAlert()
    {
        var allBuildings = Game.Controller.City.Buildings;

        var ownedSellObjectsCount = allBuildings.Where(b =>
        {
            const bool wasInitilizedBefore = true;
            return (b.Type.Type == GameConstants.BuildingConstants.BuildingType.Sell
                    && b.IsBought.Value == wasInitilizedBefore);
        });

        if (!(ownedSellObjectsCount.Any()))
            return false;

        if (!(allBuildings.Any(b =>
        {
            const bool wasInitilizedBefore = true;
            return (b.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse
                    && b.IsBought.Value == wasInitilizedBefore);
        })))
            return true;

        var ownedWarehouses = allBuildings.Where(b =>
        {
            const bool wasInitilizedBefore = true;
            return (b.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse
                    && b.IsBought.Value == wasInitilizedBefore);
        });

        foreach (var warehouseController in ownedWarehouses)
        {
            var warehouseBehaviour = warehouseController.Behaviour as WarehouseBehaviourController;

            if (warehouseBehaviour != null)
                foreach (var conveyor in warehouseBehaviour.Conveyors)
                {
                    if (conveyor.DeliveryState.Value == HarvestDeliveryStates.NoDeliveryLink)
                        return false;
                }
        }

        return true;
    }

    /// <summary>
    /// Used both for direct purchases and as the alert's Yes callback. After payment, the level
    /// goes from 0 to 1. UpgradePrice is read after that, so the message carries the price of the
    /// next upgrade.
    /// </summary>
    private void OnSuccessfulBuildingsBuy()
    {
        var result = Game.Controller.User.Wallet.BuyAndHandleErrors(this, 1);
        if (result)
        {
            var buildingView = ViewController.Instance.CityPresenter.GetBuildingForID(Type.Id);
            buildingView.PlayPurchaseAnimation();

            _level.Set(_level.Value + 1, false);

            Messaging.GlobalMessageBus.Post(this, new BuildingBoughtMessage(Type.Id,
                                                                            buildingView.GameZone.Type.ToString(),
                                                                            UpgradePrice));
        }
    }

    /// <summary>
    /// Asks for confirmation with Yes and No buttons. Yes runs the purchase; No is passed as null,
    /// so declining does nothing.
    /// </summary>
    private void ShowBuyingSellWithoutWarehouseAllert()
    {
        var headderText = "Warning";
        var alertText = "Are you sure you want to buy another shop before having a warehouse with a free conveyor? You won’t be able to deliver your products there";
        var alertWindow = new AlertWindowController(WindowsPool.Instance);
        var alertType = BaseAlertController.AlertType.BtnYesNo;

        alertWindow.ShowAlert(headderText,
                              alertText,
                              OnSuccessfulBuildingsBuy,
                              null,
                              alertType);
    }

    #endregion //BuildingSellAlertLogic
}
