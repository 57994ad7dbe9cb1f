/*
 * A card that grants an amount of soft currency. It is always Common, so these cards, including
 * the fallback ones, sort before special and rare cards.
 */
using Core.Serialization;
using DeadDrop.Static;
using RewardSystem;

namespace DeadDrop.Models
{
    public class SoftCurrencyDeadDropCard : DeadDropCard<SoftCurrencyReward>
    {
        private SoftCurrencyDeadDropCard() : base(null) {}
        public SoftCurrencyDeadDropCard(int currencyAmount)
            : base(new SoftCurrencyReward(currencyAmount)) { }
        
        public override GameConstants.Rarity Rarity => GameConstants.Rarity.Common;    

        public override DeadDropCardBonusType BonusType => DeadDropCardBonusType.SoftCurrency;    
    }
}
