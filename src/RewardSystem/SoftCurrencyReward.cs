/*
 * Reward that, when applied, adds Count soft currency to the wallet resolved at that moment.
 */
using DependecyInjection;
using PurchaseSystem;

namespace RewardSystem
{
    public class SoftCurrencyReward : CountableReward
    {
        private SoftCurrencyReward() : base(0) { }

        public SoftCurrencyReward(int count) : base(count) { }

        public override void Apply()
        {
            DependencyResolver<IWallet>.Resolve().Add(Count);
        }
    }
}
