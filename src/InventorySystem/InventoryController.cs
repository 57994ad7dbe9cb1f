/*
 * Keeps the player's owned items and the shop of buyable items in step with saved state, player
 * level and purchases. Init resolves the experience controller, loads the item catalogue, rebuilds
 * owned items and "new" flags from the saved state, then Start subscribes to level changes and to
 * the notification that opens the inventory window; Dispose removes both subscriptions. A purchase
 * runs from a BuyableItem through the nested ItemBuyer to OnItemBought, which changes the same
 * observable collection that Add and Remove change, then posts a bought message. GetState turns
 * that collection and the catalogue's new flags back into saveable state.
 */
using System;
using System.Collections.Generic;
using Core.Messaging;
using DependecyInjection;
using Extensions;
using InventorySystem.Models;
using NotificationScripts;
using PurchaseSystem;
using UnityEngine;


namespace InventorySystem
{
    public class InventoryController : IDisposable, IDeInitializable, IInventoryController, IUIDataOwner, IController<InventoryState, InventoryData>, IStateOwner<InventoryState>
    {
        /// <summary>
        /// Observable, so views bound to OwnItems see each add and remove. Add and OnItemBought
        /// both look for an existing entry first, so additions through them keep one Item per
        /// ItemType.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<Item> _items = new System.Collections.ObjectModel.ObservableCollection<Item>();
        private InventoryData _inventoryData;
        private readonly ItemBuyer _buyer;
        private InventoryWindowController _windowController;
        private List<IItemOwner> _itemOwners;
        private IExperienceController _experience;

        public InventoryController()
        {
            // The buyer gets OnItemBought as its callback here, but its shop stays empty until
            // Init(data) gives it a catalogue.
            _buyer = new ItemBuyer(OnItemBought);
        }

        /// <summary>
        /// The explicit interface version returns an empty UIData; the inventory window gets its
        /// data from the private overload further down.
        /// </summary>
        UIData IUIDataOwner.GetDataForUI(WindowType type)
        {
            return new UIData(new Dictionary<string, object>());
        }

        #region IInventoryController
        public System.Collections.ObjectModel.Extensions.IObservableReadonlyCollection<Item> OwnItems { get { return _items; } }
        public IEnumerable<BuyableItem> BuyableItems { get { return _buyer.BuyableItems.Values; } }
        public IInventoryTypesProvider ItemTypes { get { return _inventoryData; } }
        #endregion

        /// <summary>
        /// Order matters: _experience must be set before Start subscribes to its level, and the
        /// catalogue from Init(data) must exist before saved ids are matched against it.
        /// </summary>
        public void Init(InventoryState state, InventoryData data)
        {
            _experience = DependencyResolver<IExperienceController>.Resolve();

            Init(data);

            LoadOwnedItems(state.OwnedItems);

            if (state.NewItems != null)
            {
                for (int i = 0; i < state.NewItems.Count; i++)
                {
                    // Ids in NewItems that match no catalogue entry are skipped without an error.
                    var type = _inventoryData.Items.Find(it => it.Id == state.NewItems[i]);
                    if ( type != null) type.SetItemAsNew();
                }
            }
            
            Start();
        }

        public void DeInit()
        {
            Dispose();
        }

        /// <summary>
        /// Produces the two parts Init reads back: owned counts keyed by item type id, and the ids
        /// still flagged as new.
        /// </summary>
        public InventoryState GetState()
        {
            return new InventoryState {
                OwnedItems = GetOwnItemsData(),
                NewItems = GetNewItems()
            };
        }

        private void Init(InventoryData inventory)
        {
            if (inventory == null)
            {
                Logger.Error.Log(this, "Inventory data is null.");
                return;
            }
            _inventoryData = inventory;
            _inventoryData.Init();

            // The shop is rebuilt from the same catalogue each time Init runs.
            _buyer.Init(_inventoryData);
        }

        /// <summary>
        /// A first-time item is created with the given count and its type is flagged as new; an
        /// existing item only has its count raised, and the flag is not set again.
        /// </summary>
        public void Add(ItemType itemData, int count)
        {
            if (itemData == null)
            {
                Logger.Error.Log(this, "Item data(type) to add is null.");
                return;
            }

            var item = this.GetItem(itemData);
            if (item == null)
            {
                item = new Item(this, itemData, count);
                AddItem(item);
                itemData.SetItemAsNew();
            }
            else
            {
                (item as ICountableItem).Add(count);
            }
        }

        /// <summary>
        /// Removes exactly one of the type and wraps it in a new AppliedItem; null means none was
        /// owned.
        /// </summary>
        public AppliedItem RemoveAndUse(ItemType itemData)
        {
            if (Remove(itemData, 1))
            {
                return new AppliedItem(itemData);
            }

            return null;
        }

        /// <summary>
        /// Returns false only when no item of that type is owned. The count is clamped to between 1
        /// and the owned count, so asking for 5 with 3 owned removes 3, and asking for 0 still
        /// removes 1.
        /// </summary>
        public bool Remove(ItemType itemData, int count)
        {
            var item = this.GetItem(itemData);
            if (item == null) return false;

            count = Mathf.Clamp(count, 1, item.Count.Value);
            (item as ICountableItem).Remove(count);
            return true;
        }

        private Dictionary<string, int> GetOwnItemsData()
        {
            Dictionary<string, int> itemsData = new Dictionary<string, int>();
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                // Indexer assignment, so a repeated type id keeps the last count rather than
                // throwing.
                itemsData[item.Type.Id] = item.Count.Value;
            }
            return itemsData;
        }

        /// <summary>
        /// Scans the whole catalogue rather than owned items, because Init can flag a type as new
        /// whether or not it is owned.
        /// </summary>
        private List<string> GetNewItems()
        {
            List<string> itemsData = new List<string>();
            for (int i = 0; i < _inventoryData.Items.Count; i++)
            {
                var item = _inventoryData.Items[i];
                if (item.IsNew.Value)
                {
                    itemsData.Add(item.Id);
                }
            }
            return itemsData;
        }

        /// <summary>
        /// Rebuilds the owned collection from id-to-count pairs and flags each loaded type as open.
        /// Ids missing from the catalogue are joined into one comma-separated error message instead
        /// of stopping the load.
        /// </summary>
        private void LoadOwnedItems(Dictionary<string, int> initItems)
        {
            // Cleared first so a repeated load does not add duplicates; a null or empty dictionary
            // leaves the collection empty.
            _items.Clear();
            if (initItems == null || initItems.Count == 0)
            {
                Logger.Info.Log(this, "There are no owned items.");
                return;
            }

            string errors = string.Empty;
            foreach (var pair in initItems)
            {
                var data = _inventoryData.Items.Find(i => i.Id == pair.Key);
                if (data == null)
                {
                    if (errors.Length > 0) errors += ", ";
                    errors += pair.Key;
                }
                else
                {
                    var item = new Item(this, data, pair.Value);
                    AddItem(item);
                    data.SetItemAsOpen();
                }
            }

            if (errors.Length > 0)
            {
                Logger.Error.Log(this, $"There are following lost items in inventory: {errors}.");
            }
        }

        /// <summary>
        /// Called by ItemBuyer after the wallet accepts a purchase. It stacks onto an existing
        /// entry or creates one, like Add, but does not flag the type as new.
        /// </summary>
        private void OnItemBought(ItemType data, int count)
        {
            var item = _items.Find(i => i.Type == data);
            if (item == null)
            {
                item = new Item(this, data, count);
                AddItem(item);
            }
            else
            {
                (item as ICountableItem).Add(count);
            }

            // Posted after the collection has changed, so listeners already see the new count.
            PostItemBoughtMessage(data);
        }

        /// <summary>
        /// Offers only Common rarity catalogue entries, as BuyableItem objects keyed by type id;
        /// each purchase is for one unit.
        /// </summary>
        private class ItemBuyer : IItemBuyer
        {
            private readonly Action<ItemType, int> _bought;

            public readonly Dictionary<string, BuyableItem> BuyableItems = new Dictionary<string, BuyableItem>();

            public ItemBuyer(Action<ItemType, int> onBought)
            {
                if (onBought == null) throw new ArgumentNullException(nameof(onBought));
                _bought = onBought;
            }

            public void Init(InventoryData data)
            {
                if (data == null) return;

                BuyableItems.Clear();
                for (int i = 0; i < data.Items.Count; i++)
                {
                    if (data.Items[i].Rarity == GameConstants.Rarity.Common)
                        BuyableItems[data.Items[i].Id] = new BuyableItem(this, data.Items[i]);
                }
            }

            public void Buy(BuyableItem item)
            {
                // When the wallet call returns false the purchase stops here and the inventory is
                // left unchanged.
                if (!Game.Controller.User.Wallet.BuyAndHandleErrors(item, 1))
                    return;

                _bought(item.Type, 1);
            }
        }

        private void AddItem(Item item)
        {
            _items.Add(item);
        }

        private void RemoveItem(Item item)
        {
            _items.Remove(item);
        }

        /// <summary>
        /// Each optional key is read only if present: item owners for the window payload, then
        /// building type and tab once the window is shown.
        /// </summary>
        private void HandleInventoryWindowShouldBeOpenedNotification(Notification notification)
        {
            List<IItemOwner> itemOwners = null;
            if (notification.Data.ContainsKey("IItemOwnerKey"))
            {
                itemOwners = (List<IItemOwner>)notification.Data["IItemOwnerKey"];
            }

            // A pooled controller is reused and given fresh data; when none exists, a new one is
            // built with middle priority.
            _windowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.InventoryWindow) as InventoryWindowController;

            if (_windowController == null)
            {
                _windowController = new InventoryWindowController(GetDataForUI(WindowType.InventoryWindow, itemOwners), WindowsPriority.MiddlePriority);
            }
            else
            {
                _windowController.Init(GetDataForUI(WindowType.InventoryWindow, itemOwners));
            }

            MonoSingleton<WindowsPool>.Instance.ShowWindow(_windowController);
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new WindowType[] {WindowType.StaffWindow});
            if (notification.Data.ContainsKey("BuildingType"))
            {
                // The value is unboxed as int before the enum cast, so the notification must carry
                // a boxed int under this key; any other numeric type throws InvalidCastException.
                GameConstants.BuildingConstants.BuildingType buildingType = (GameConstants.BuildingConstants.BuildingType)(int)notification.Data["BuildingType"];
                _windowController.SetBuildingType(buildingType);
            }
            if (notification.Data.ContainsKey("TabKey"))
            {
                ItemCategories tabType = (ItemCategories)(int)notification.Data["TabKey"];
                _windowController.ShowTab(tabType);
            }
        }

        /// <summary>
        /// Recomputes lock and buy state for every buyable item whenever the player's level
        /// changes.
        /// </summary>
        private void UpdateBuyable(int level)
        {
            if (_buyer.BuyableItems.Count == 0) return;
            foreach (var item in _buyer.BuyableItems.Values)
            {
                item.UpdateState(level);
            }
        }

        public void Start()
        {
            // Paired with Dispose, which removes both this level handler and the notification
            // observer.
            _experience.CurrentLevel.ValueChanged += UpdateBuyable;
            NotificationCenter.Instance.AddObserver(HandleInventoryWindowShouldBeOpenedNotification, "InventoryWindowShouldBeOpenedNotification", true);
        }

        public void Dispose()
        {
            _experience.CurrentLevel.ValueChanged -= UpdateBuyable;
            NotificationCenter.Instance.RemoveObserver(HandleInventoryWindowShouldBeOpenedNotification, "InventoryWindowShouldBeOpenedNotification");
        }

        /// <summary>
        /// Only the inventory window type gets a payload: the item owners list, which is null when
        /// the notification carried none.
        /// </summary>
        private UIData GetDataForUI(WindowType type, List<IItemOwner> itemOwners)
        {
            Dictionary<string, object> wndDictionary = new Dictionary<string,object>();
            switch (type)
            {
                case WindowType.InventoryWindow:

                    wndDictionary.Add("ItemOwners", itemOwners);
                    break;
            }

            return new UIData(wndDictionary);
        }

        /// <summary>
        /// Maps the bought type's category to the message kind: Outfit to Outfit, BuildingEquipment
        /// to Equipment, and any other category to Item.
        /// </summary>
        private void PostItemBoughtMessage(ItemType item)
        {
            var type = ItemBoughtMessage.eType.Item;
            switch (item.Category)
            {
                case ItemCategories.Outfit: type = ItemBoughtMessage.eType.Outfit; break;
                case ItemCategories.BuildingEquipment:  type = ItemBoughtMessage.eType.Equipment; break;
            }

            Messaging.GlobalMessageBus.Post(this, new ItemBoughtMessage(type, item.Id));
        }
    }
}
