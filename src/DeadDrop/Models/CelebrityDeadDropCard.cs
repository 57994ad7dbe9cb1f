/*
 * A card that grants a celebrity. It is always Rare, which matches the generator allowing
 * Celebrity bonuses only on Rare cards. The private constructor leaves the reward null, and
 * ApplyReward then does nothing.
 */
using Core.Serialization;
using DeadDrop.Static;
using RewardSystem;

namespace DeadDrop.Models
{           
    public class CelebrityDeadDropCard : DeadDropCard<CelebrityReward>
    {
        private CelebrityDeadDropCard() : base(null) {}
        public CelebrityDeadDropCard(IHuman human)
            : base(new CelebrityReward(human, human == null ? null : human.Id)) { }
        
        public override DeadDropCardBonusType BonusType => DeadDropCardBonusType.Celebrity;
        public override GameConstants.Rarity Rarity => GameConstants.Rarity.Rare;
    }
}
