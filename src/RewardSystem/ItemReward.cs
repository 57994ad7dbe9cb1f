/*
 * Gives Count items of one inventory type. Apply resolves the inventory controller when it is
 * called and adds Count of Item to it.
 */
using Core.Serialization;
using DependecyInjection;
using Extensions;
using InventorySystem.Models;

namespace RewardSystem
{
    /// <summary>
    /// Saved by item id; the type is looked up in the inventory on first use.
    /// </summary>
    public class ItemReward : CountableReward
    {
        [SerializeProperty("ItemId")]
        private string _itemId;

        private ItemType _item;

        private ItemReward() : base(0) { }

        public ItemReward(ItemType item, int count) : base(count)
        {
            _item = item;
            // A null item leaves the id null, so Item stays null and Apply passes null to the
            // inventory.
            _itemId = item == null ? null : item.Id;
        }

        public ItemType Item
        {
            get
            {
                // The lookup runs again on every read for as long as it returns null.
                if (_item == null && !string.IsNullOrEmpty(_itemId))
                    _item = DependencyResolver<IInventoryController>.Resolve().GetItemType(_itemId);
                return _item;
            }
        }

        public override void Apply()
        {
            DependencyResolver<IInventoryController>.Resolve().Add(Item, Count);
        }
    }
}
