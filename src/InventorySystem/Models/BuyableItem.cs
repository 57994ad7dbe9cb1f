/*
 * Wraps a catalogue item type as something the wallet can buy, exposing the type's price and id as
 * purchase data. It also tracks locked and buyable state from the player's level, and Buy passes
 * the item to its buyer.
 */
using System;
using Extensions;
using InventorySystem.Models;
using PurchaseSystem;
using UnityEngine;

namespace InventorySystem.Models
{
    public class BuyableItem : IPurchasable, IPricePurchasable
    {
        private readonly IItemBuyer _buyer;
        public readonly ItemType Type;

        private readonly BoolProperty _canBuy = new BoolProperty();
        private readonly BoolProperty _isLocked = new BoolProperty();

        internal BuyableItem(IItemBuyer buyer, ItemType type)
        {
            if (type == null) throw new ArgumentNullException("type");
            Type = type;
            _buyer = buyer;
        }

        float IPricePurchasable.Price
        {
            get { return Type.Price; }
        }

        string IPurchasable.ProductId
        {
            get { return Type.Id; }
        }

        public IReadOnlyProperty<bool> CanBuy
        {
            get { return _canBuy; }
        }
        public IReadOnlyProperty<bool> IsLocked
        {
            get { return _isLocked; }
        }

        /// <summary>
        /// With UnlockLevel 5, level 4 locks the item and clears CanBuy, while level 5 unlocks it;
        /// CanBuy is always the inverse of IsLocked.
        /// </summary>
        public void UpdateState(int currentUserLevel)
        {
            _isLocked.Set(currentUserLevel < Type.UnlockLevel);
            _canBuy.Set(!_isLocked.Value);
        }

        public void Buy()
        {
            // Without a buyer, Buy does nothing.
            if (_buyer != null) _buyer.Buy(this);
        }
    }
}
