/*
 * A card that grants one item type. Its rarity comes from the item itself, and its bonus type is
 * worked out from the item's category. A null reward from the private constructor makes Rarity and
 * BonusType throw when read, because both go through Reward.
 */
using Core.Serialization;
using InventorySystem.Models;
using DeadDrop.Static;
using RewardSystem;

namespace DeadDrop.Models
{
    public class ItemDeadDropCard : DeadDropCard<ItemReward>
    {
        private ItemDeadDropCard() : base(null) {}
        public ItemDeadDropCard(ItemType item, int count)
            : base(new ItemReward(item, count)) { }
        
        public override GameConstants.Rarity Rarity => Reward.Item.Rarity;

        public override DeadDropCardBonusType BonusType => GetBonusType(Reward.Item);
        
        public static ItemDeadDropCard Create(ItemType item, int count)
        {
            return new ItemDeadDropCard(item, count);
        }

        /// <summary>
        /// Maps categories back onto the generator's bonus types: a HandItem gives CharacterItem
        /// and an Outfit gives CharacterOutfit. Any category outside the three gives None.
        /// </summary>
        private static DeadDropCardBonusType GetBonusType(ItemType item)
        {
            DeadDropCardBonusType retVal;
            switch (item.Category)
            {
                case ItemCategories.HandItem:
                    retVal = DeadDropCardBonusType.CharacterItem;
                    break;
                case ItemCategories.Outfit:
                    retVal = DeadDropCardBonusType.CharacterOutfit;
                    break;
                case ItemCategories.BuildingEquipment:
                    retVal = DeadDropCardBonusType.BuildingEquipment;
                    break;
                default: retVal = DeadDropCardBonusType.None;
                    break;
            }

            return retVal;
        }
    }
}
