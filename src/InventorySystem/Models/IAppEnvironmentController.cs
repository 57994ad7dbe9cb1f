/*
 * Models the item catalogue and owned items. InventoryData is serialized as a flat Items list. Its
 * Init skips null entries, derives each type's category from its assignment code and groups the
 * types into CategoryData. CategoryData sorts its items, cuts them into per-rarity runs and keeps
 * counts of new and open non-common items through property change events. Item pairs a type with a
 * count and hands applying to its inventory controller. ItemAssignment packs where a type may go
 * into an int array that ItemType reads to find its category.
 */
using System;
using Core.Data;
using CurrencySystem;
using System.Collections.Generic.Extensions;
using Toolbox;
using Toolbox.MiscTools;
using Input = UnityEngine.Input;
using System.Collections.Generic;
using Core;
using Core.Messaging;
using Core.Serialization;
using Debug=UnityEngine.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace InventorySystem.Models
{
    /// <summary>
    /// Init must run after deserialization and before any category query, because _categories is
    /// filled only there and is skipped by the serializer.
    /// </summary>
    [SerializeObject]
    public class InventoryData : IInventoryTypesProvider
    {
        [SerializeProperty] 
        public EList<ItemType> Items;
            
        [SerializeIgnore] 
        private readonly Dictionary<ItemCategories, CategoryData> _categories = new Dictionary<ItemCategories, CategoryData>();

        /// <summary>
        /// Items are added by InventoryData.Init first; Init is then called once to sort and index
        /// them.
        /// </summary>
        class CategoryData
        {
            public ItemCategories Category;
            public readonly EList<ItemType> Items = new EList<ItemType>();
            public readonly IntProperty NewItemsCount = new IntProperty();
            public readonly IntProperty OpenItemsCount = new IntProperty();
            
            public IReadonlyList<ItemType> NonCommonItems { get; private set; }
            private readonly Dictionary<GameConstants.Rarity, SubList<ItemType>> _subLists = new Dictionary<GameConstants.Rarity, SubList<ItemType>>();
            
            public void Init()
            {
                // Sorting comes first because the sublists below need each rarity to form one
                // contiguous run.
                Sort();
                
                GameConstants.Rarity currentRarity = GameConstants.Rarity.Common;
                int startIndex = 0;
                int newItemsCount = 0;
                int openItemsCount = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    var item = Items[i];
                    if (item == null) continue;
                    
                    // Not interested in items that have common rarity. We don't count them.
                    if (item.Rarity != GameConstants.Rarity.Common)
                    {
                        // Only non-common items are subscribed and counted, so newness or openness
                        // changes on common items never move these counters.
                        item.IsOpen.ValueChanged += OnItemOpensChanged;
                        item.IsNew.ValueChanged += OnItemNewnessChanged;

                        if (item.IsNew.Value) newItemsCount++;
                        if (item.IsOpen.Value) openItemsCount++;
                    }
                    
                    if (item.Rarity != currentRarity)
                    {
                        // A run closes when the rarity changes and indices are inclusive. For
                        // rarities [Common, Common, Rare, Rare, Epic] this stores Common 0..1 and
                        // Rare 2..3, and the loop's end stores Epic 4..4. The i > 0 guard skips
                        // storing an empty Common run when the first item is not common.
                        if (i > 0) _subLists[currentRarity] = new SubList<ItemType>(Items, startIndex, i - 1);
                        startIndex = i;
                        currentRarity = item.Rarity;
                    }
                }

                if (Items.Count > 0)
                {
                    _subLists[currentRarity] = new SubList<ItemType>(Items, startIndex, Items.Count - 1);

                    SubList<ItemType> commonItems;
                    // Treats everything after the common run as non-common. This relies on Common
                    // sorting before the other rarities, so that its run is at the front.
                    if (!_subLists.TryGetValue(GameConstants.Rarity.Common, out commonItems))
                        NonCommonItems = Items;
                    else
                    {
                        // With 5 items and common items at 0..1 the result covers 2..4. When all
                        // items are common the counts match and the shared empty list is used.
                        NonCommonItems = (commonItems.Count < Items.Count) 
                            ? new SubList<ItemType>(Items, commonItems.IndexEnd + 1, Items.Count - 1) 
                            : EmptyList;
                    }
                }
                else
                {
                    NonCommonItems = EmptyList;
                }
                
                // Initial counts are set without notifying, so listeners only see later changes.
                NewItemsCount.Set(newItemsCount, notifyListeners: false);
                OpenItemsCount.Set(openItemsCount, notifyListeners: false);
            }

            /// <summary>
            /// A rarity with no items in this category gives the shared empty list.
            /// </summary>
            public IReadonlyList<ItemType> GetRarityItems(GameConstants.Rarity rarity)
            {
                SubList<ItemType> result;
                return _subLists.TryGetValue(rarity, out result) ? result : EmptyList;
            }

            private void Sort()
            {
                Items.Sort(Comparison);
            }

            /// <summary>
            /// Clears every item's newness, then sets the counter to 0 directly instead of relying
            /// on change events.
            /// </summary>
            public void ResetNewness()
            {
                for (int i = 0; i < Items.Count; i++)
                    Items[i].ResetItemNewness();
                
                NewItemsCount.Set(0, notifyListeners: false);
            }

            /// <summary>
            /// Keeps the counter in step with each subscribed item's flag: a change to true adds 1,
            /// a change to false subtracts 1.
            /// </summary>
            private void OnItemNewnessChanged(bool isNew)
            {
                if (isNew) NewItemsCount.Add(1);
                else NewItemsCount.Subtract(1);
            }

            private void OnItemOpensChanged(bool isOpen)
            {
                if (isOpen) OpenItemsCount.Add(1);
                else OpenItemsCount.Subtract(1);
            }

            /// <summary>
            /// Orders by ascending rarity value, then ascending sum of all buffs, then each listed
            /// buff in turn, and finally by name. Two items of one rarity with buff sums 5 and 7
            /// sort in that order. Items that tie on every key, including name, compare as 0, and
            /// List.Sort does not keep their original order.
            /// </summary>
            private int Comparison(ItemType i1, ItemType i2)
            {
                int result = ((int) i1.Rarity).CompareTo((int) i2.Rarity);
                if (result != 0) return result;

                float i1Sum = GetStatsSum(i1);
                float i2Sum = GetStatsSum(i2);
                int compareResult = i1Sum.CompareTo(i2Sum);
                if (compareResult != 0) return compareResult;

                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_AddStrength, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_AddSpeed, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_AddIntelligence, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_AddCharisma, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_GrowSpeedBuff, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Item_SaleBonus, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Building_CharismaBonus, i1, i2);
                if (compareResult != 0) return compareResult;
                
                compareResult = CompareBuffs(GameConstants.BuffTypes.Building_SuccesfulBonus, i1, i2);
                if (compareResult != 0) return compareResult;

                // NOTE: make sure theres no same item names
                return i1.Name.CompareTo(i2.Name);
            }

            /// <summary>
            /// Adds every buff value listed in item.Buffs.Types: strength 2 and speed 3 give 5.
            /// </summary>
            private float GetStatsSum(ItemType item)
            {
                float count = 0.0f;
                foreach (var type in item.Buffs.Types)
                    count += item.Buffs[type];
                
                return count;
            }

            private int CompareBuffs(GameConstants.BuffTypes buffType, ItemType i1, ItemType i2)
            {
                return i1.Buffs[buffType].CompareTo(i2.Buffs[buffType]);
            }
        }

        /// <summary>
        /// Shared empty list handed out for missing categories or rarities, so the same instance is
        /// returned each time.
        /// </summary>
        private static readonly IReadonlyList<ItemType> EmptyList = new EList<ItemType>(0);
        /// <summary>
        /// Exposes the raw serialized list, which can include null entries.
        /// </summary>
        IReadonlyList<ItemType> IInventoryTypesProvider.ItemTypes { get { return Items; } }

        /// <summary>
        /// Rebuilds the grouping from scratch on each call by clearing the categories first.
        /// </summary>
        public void Init()
        {
            _categories.Clear();
            // With a null or empty Items list no category exists, so list lookups return the empty
            // list and count lookups return null.
            if (Items == null || Items.Count == 0) return;

            int lostItemsCount = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                ItemType type = Items[i];
                if (type == null)
                {
                    lostItemsCount++;
                    continue;
                }

                // Computes the type's Category from its Assignment; this must happen before
                // grouping because the category is the dictionary key.
                type.Init();

                CategoryData categoryData;
                if (!_categories.TryGetValue(type.Category, out categoryData))
                {
                    categoryData = new CategoryData();
                    categoryData.Category = type.Category;
                    _categories[type.Category] = categoryData;
                }

                categoryData.Items.Add(type);
            }

            // Null entries are reported as one error with their total, not one per entry.
            if (lostItemsCount > 0) Logger.Error.Log(this, string.Format("There are {0} lost items in inventory.", lostItemsCount));
            foreach (CategoryData category in _categories.Values)
                category.Init();
        }

        public ItemType GetItemType(string key)
        {
            // Searches the whole raw Items list by Id, not a single category.
            ItemType type = Items.Find(i => i.Id == key);
            return type;
        }

        public IReadonlyList<ItemType> GetItemTypes(ItemCategories category)
        {
            CategoryData categoryData;
            return _categories.TryGetValue(category, out categoryData) 
                ? categoryData.Items 
                : EmptyList; 
        }

        public IReadonlyList<ItemType> GetNonCommonItems(ItemCategories category)
        {
            CategoryData categoryData;
            return _categories.TryGetValue(category, out categoryData) 
                ? categoryData.NonCommonItems 
                : EmptyList; 
        }

        public IReadonlyList<ItemType> GetItemTypes(ItemCategories category, GameConstants.Rarity rarity)
        {
            CategoryData categoryData;
            return _categories.TryGetValue(category, out categoryData) 
                ? categoryData.GetRarityItems(rarity)
                : EmptyList; 
        }

        /// <summary>
        /// Returns null rather than an empty property when the category has no items, so callers
        /// must check.
        /// </summary>
        public IReadOnlyProperty<int> GetNewItemsCount(ItemCategories category)
        {
            CategoryData categoryData;
            return _categories.TryGetValue(category, out categoryData) 
                ? categoryData.NewItemsCount
                : null;
        }

        public IReadOnlyProperty<int> GetOpenItemsCount(ItemCategories category)
        {
            CategoryData categoryData;
            return _categories.TryGetValue(category, out categoryData) 
                ? categoryData.OpenItemsCount
                : null;
        }

        private void ResetNewItems(ItemCategories category)
        {
            CategoryData categoryData;
            if (!_categories.TryGetValue(category, out categoryData))
                return;

            categoryData.ResetNewness();
        }
    }

    public class InventoryState
    {
        public Dictionary<string, int> OwnedItems;
        public List<string> NewItems;
    }
    /// <summary>
    /// One owned item type with a count. The count is changed only through the ICountableItem
    /// interface, and applying goes back to the owning inventory.
    /// </summary>
    public class Item : ICountableItem
    {
        public readonly ItemType Type;

        private readonly IntProperty<Item> _count;

        private readonly IInventoryController _inventory;

        /// <summary>
        /// On a null type or parent it logs and returns early, leaving Type, the count and the
        /// inventory unset.
        /// </summary>
        internal Item(IInventoryController parentInventory, ItemType type, int count)
        {
            if (type == null)
            {
                Logger.Error.Log(this, string.Format("Item type for construction is null."));
                return;
            }

            if (parentInventory == null)
            {
                Logger.Error.Log(this, string.Format("Parent inventory is null."));
                return;
            }

            _inventory = parentInventory;
            _count = new IntProperty<Item>(this, count);

            Type = type;
        }
        
        IReadOnlyProperty<int> ICountableItem.Count { get { return _count; } }

        /// <summary>
        /// The explicit interface implementations mean only code holding ICountableItem can change
        /// the count; the public Count is read-only.
        /// </summary>
        void ICountableItem.Add(int addCount)
        {
            if (addCount <= 0)
                throw new ArgumentException("Cannot add negative or zero count of items", "addCount");

            _count.Add(addCount);
        }

        void ICountableItem.Remove(int removeCount)
        {
            if (removeCount <= 0)
                throw new ArgumentException("Cannot remove negative or zero count of items", "removeCount");

            // Removing exactly the current count leaves 0; asking for 3 when the count is 2
            // throws.
            if (removeCount > _count.Value)
                throw new InvalidOperationException(string.Format("Cannot remove more items than currently exist. Count = {0}, removeCount = {1}", _count.Value, removeCount));

            _count.Subtract(removeCount);
        }

        public IReadOnlyProperty<int, Item> Count { get { return _count; }}

        /// <summary>
        /// Hands the work to the inventory's RemoveAndUse with this item's type; any count change
        /// happens there.
        /// </summary>
        public AppliedItem Apply()
        {
            return _inventory.RemoveAndUse(Type);
        }

        public override string ToString()
        {
            return string.Format("[Item: Name={0}, Count={1}, Hash={2}]", Type.Id, Count, GetHashCode());
        }
    }

    /// <summary>
    /// Encodes an assignment as an int code. Slot 0 is the top-level assignment and slot 1 the
    /// sub-assignment. HumanAssignment is read only when slot 0 equals 2 and BuildingAssignment
    /// only when it equals 1; otherwise the converter's default value is returned.
    /// </summary>
    public class ItemAssignment : IntParamsValidationEntity
    {
        private static readonly EnumConverter<GameConstants.Items.Assignment> BaseConverter = new EnumConverter<GameConstants.Items.Assignment>();
        private static readonly EnumConverter<GameConstants.Items.BuildingAssignment> BuildingConverter = new EnumConverter<GameConstants.Items.BuildingAssignment>(1);
        private static readonly EnumConverter<GameConstants.Items.HumanAssignment> HumanConverter = new EnumConverter<GameConstants.Items.HumanAssignment>(2);
        /// <summary>
        /// The default code is a single zero.
        /// </summary>
        private static int[] GetDefaultCode() { return new int[1]; }

        #region Constructors

        public ItemAssignment() : base(GetDefaultCode()) { }
        public ItemAssignment(GameConstants.Items.Assignment assignment, GameConstants.Items.BuildingAssignment building, GameConstants.Items.HumanAssignment human) 
            : base(Convert(assignment, building, human)) { }
        public ItemAssignment(int[] code) : base(code) { }

        #endregion
        #region ItemAssignment

        public GameConstants.Items.Assignment TargetType { get { return BaseConverter.Convert(Get(0)); } }

        public GameConstants.Items.HumanAssignment HumanAssignment { get { return HumanConverter.ValidateAndConvert(Get(0), Get(1)); } }
        public bool CanAssignToHuman { get { return Validate(2); } }
        public bool CanAssignToHumanClothes { get { return Validate(2, 1); } }
        public bool CanAssignToHumanHand { get { return Validate(2, 2); } }

        public GameConstants.Items.BuildingAssignment BuildingAssignment {get{return BuildingConverter.ValidateAndConvert(Get(0), Get(1));}}
        public bool CanAssignToBuilding{get{return Validate(1);}}

        #endregion

        private class EnumConverter<TEnum>
        {
            private readonly TEnum _defaultValue;
            private readonly Dictionary<int, TEnum> _values = new Dictionary<int, TEnum>();
            private readonly int _validateKey;

            /// <summary>
            /// Enum values of 0 or less become the default (the last one met if there are several),
            /// and positive values are mapped by their int. The cast through object needs an
            /// int-backed enum; any other underlying type throws InvalidCastException when unboxed.
            /// </summary>
            public EnumConverter()
            {
                foreach (TEnum value in System.Enum.GetValues(typeof(TEnum)))
                {
                    int intValue = (int)(object)value;
                    if (intValue <= 0)
                        _defaultValue = value;
                    else 
                        _values[intValue] = value;
                }
            }

            /// <summary>
            /// validateKey is the slot-0 value ValidateAndConvert requires before it reads slot 1.
            /// </summary>
            public EnumConverter(int validateKey) : this()
            {
                _validateKey = validateKey;
            }

            public TEnum Convert(int value)
            {
                TEnum result;
                return _values.TryGetValue(value, out result) ? result : _defaultValue;
            }

            /// <summary>
            /// Only positive values are in the map, so the default value converts back to -1.
            /// </summary>
            public int ConvertBack(TEnum value)
            {
                foreach (var kvp in _values)
                {
                    if (value.Equals(kvp.Value))
                    {
                        return kvp.Key;
                    }
                }
                return -1;
            }

            /// <summary>
            /// For BuildingConverter (key 1), code [1, 3] gives Convert(3) and code [2, 3] gives
            /// the default.
            /// </summary>
            public TEnum ValidateAndConvert(int key, int value)
            {
                return (key == _validateKey) ? Convert(value) : _defaultValue;
            }
        }
        /// <summary>
        /// Human and Building assignments produce two-slot codes; any other assignment produces a
        /// one-slot code.
        /// </summary>
        private static int[] Convert(GameConstants.Items.Assignment assignment, GameConstants.Items.BuildingAssignment building, GameConstants.Items.HumanAssignment human)
        {
            var result = new List<int>(2);

            result.Add(BaseConverter.ConvertBack(assignment));
            switch (assignment)
            {
                case GameConstants.Items.Assignment.Human:
                    result.Add(HumanConverter.ConvertBack(human));
                    break;
                case GameConstants.Items.Assignment.Building:
                    result.Add(BuildingConverter.ConvertBack(building));
                    break;
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// Configuration for one kind of item. Category and the sprites are runtime-only and are not
    /// serialized; Category is set by Init.
    /// </summary>
    public class ItemType
    {
        public string Id;
        public string Name;
        public string SubTitle;
        public ItemAssignment Assignment;
        public GameConstants.Rarity Rarity; 
        public Buffs Buffs;
        public float TimeToLive;

        public string IconKey;
        public string VisualItemKey;
        public int UnlockLevel;
        public int Price;

        public string OutfitConfig;
        public string HandItemSettings;

        [SerializeIgnore]
        private Sprite _icon;
        [SerializeIgnore]
        private Sprite _outfitItemSprite;

        [SerializeIgnore]
        public ItemCategories Category { get; private set; }
        [SerializeIgnore]
        public Sprite Icon
        {
            get
            {
                // Loaded once by IconKey from the resource manager and cached; with an empty key
                // the result stays null.
                if (_icon == null && !string.IsNullOrEmpty(IconKey))
                    _icon = ((IDynamicContext)MonoSingleton<AppResources>.Instance.ResourceManager).Evaluate<Sprite>(IconKey);
                
                return _icon;
            }
        }

        [SerializeIgnore] 
        public Sprite OutfitItemSprite
        {
            get
            {
                // Uses Unity's object truth test, so the sprite is fetched again when it is null
                // or has been destroyed.
                if (!_outfitItemSprite)
                {
                    _outfitItemSprite = OutfitItemsSpritesFactory.FetchOutfitItemSprite(this);
                }
                
                return _outfitItemSprite;
            }
        }

        [SerializeIgnore] 
        private readonly BoolProperty _isNew = new BoolProperty();
        [SerializeIgnore] 
        public IReadOnlyProperty<bool> IsNew { get { return _isNew; } }

        [SerializeIgnore] 
        private readonly BoolProperty _isOpen = new BoolProperty();
        [SerializeIgnore] 
        public IReadOnlyProperty<bool> IsOpen { get { return _isOpen; } }

        /// <summary>
        /// These setters change the flags without notifying listeners.
        /// </summary>
        public void SetItemAsOpen()
        {
            _isOpen.Set(true, notifyListeners: false);
        }

        /// <summary>
        /// Marking an item new also marks it open.
        /// </summary>
        public void SetItemAsNew()
        {
            _isOpen.Set(true, notifyListeners: false);
            _isNew.Set(true, notifyListeners: false);
        }

        public void ResetItemNewness()
        {
            _isNew.Set(false, notifyListeners: false);
        }

        public void Init()
        {
            Category = GetCategory();
        }

        /// <summary>
        /// Building maps to BuildingEquipment, Human with HandItems to HandItem and Human with
        /// Clothes to Outfit. Any other combination logs an error and yields None, and those items
        /// are grouped under None.
        /// </summary>
        private ItemCategories GetCategory()
        {
            switch (Assignment.TargetType)
            {
                case GameConstants.Items.Assignment.Building:
                    return ItemCategories.BuildingEquipment;

                case GameConstants.Items.Assignment.Human:
                    switch (Assignment.HumanAssignment)
                    {
                        case GameConstants.Items.HumanAssignment.HandItems:
                            return ItemCategories.HandItem;
                            
                        case GameConstants.Items.HumanAssignment.Clothes:
                            return ItemCategories.Outfit;

                        default:
                            Logger.Error.Log(this, string.Format("Unhandled human assignment type for item {0}.", Name));
                            break;
                    }
                    break;

                default:
                    Logger.Error.Log(this, string.Format("Unhandled assignment target type for item {0}.", Name));
                    break;

            }
            
            return ItemCategories.None;
        }

        public override string ToString()
        {
            // Shows "<NULL>" for a null or empty Name.
            return string.IsNullOrEmpty(Name) ? "<NULL>" : Name;
        }
    }
}
