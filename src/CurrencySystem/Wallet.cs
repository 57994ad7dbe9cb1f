/*
 * Holds the soft currency balance as an observable float and reports changes on the global message
 * bus. Init and Reset set the balance without notifying listeners. Add and TrySubtract post a
 * SoftCurrencyUpdatedMessage with the change, and extra messages mark the balance leaving zero or
 * reaching it. Buy multiplies a product's price by the count and goes through TrySubtract.
 */
using System;
using Core.Messaging;
using PurchaseSystem;

namespace CurrencySystem
{
    public class Wallet : PurchaseSystem.IWallet
    {
        private readonly FloatProperty _currency = new FloatProperty();

        public IReadOnlyProperty<float> Currency { get { return _currency; } }

        public void Init(float initialValue)
        {
            _currency.Set(initialValue, notifyListeners: false);
        }

        public void Reset(float toValue)
        {
            _currency.Set(toValue, notifyListeners: false);
        }

        public void Add(float value)
        {
            // Checked before the add, so a positive add onto a zero balance posts
            // MoneyIncreasedAfterEndedBSMessage, the counterpart of MoneyEndedBSMessage in
            // TrySubtract.
            if (_currency.Value == 0f && value > 0f)
            {
                Core.Messaging.Messaging.GlobalMessageBus.Post(this, new MoneyIncreasedAfterEndedBSMessage());
            }
                
            if (_currency.Add(value))
            {
                // The int cast truncates the reported change: adding 2.7 reports 2.
                Core.Messaging.Messaging.GlobalMessageBus.Post(this, new SoftCurrencyUpdatedMessage((int) value));
                MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Money", false, 0f);
            }
        }

        public bool Buy(IPricePurchasable product, int count = 1)
        {
            if (count < 1)
                throw new ArgumentException("Incorrect count", "count");
                
            return TrySubtract(product.Price * count);
        }
        
        public bool TrySubtract(float value)
        {
            // There is no partial spending: with a balance of 30 and a value of 50 this returns
            // false and nothing changes. Otherwise the update message is posted before the balance
            // drops.
            if (value > _currency.Value) return false;

            Core.Messaging.Messaging.GlobalMessageBus.Post(this, new SoftCurrencyUpdatedMessage((int)-value));
            _currency.Subtract(value);

            if (_currency.Value <= 0f)
            {
                Core.Messaging.Messaging.GlobalMessageBus.Post(this, new MoneyEndedBSMessage());
            }
            return true;
        }
    }
}
