/*
 * A card that grants a number of seeds of one strain. Its rarity is taken from the strain, so it
 * matches the rarity filter the generator used to pick the strain.
 */
using Core.Serialization;
using DeadDrop.Static;
using PlantsModels;
using RewardSystem;

namespace DeadDrop.Models
{
    public class SeedDeadDropCard : DeadDropCard<PlantSeedReward>
    {
        private SeedDeadDropCard() : base(null) {}
        public SeedDeadDropCard(PlantStrain strain, int count)
            : base(new PlantSeedReward(strain, count)) { }
        
        public override GameConstants.Rarity Rarity => Reward.Strain.Rarity;
        public override DeadDropCardBonusType BonusType => DeadDropCardBonusType.StrainSeed;

    }
}
