/*
 * Base types for dead drop cards. The non-generic base lets cases and the generator handle mixed
 * cards through rarity, bonus type and ApplyReward. The generic base stores the typed reward, the
 * only member marked for serialization. Rarity and bonus type are excluded from serialization and
 * are computed by subclasses, either from that reward or as constants.
 */
using Core.Serialization;
using InventorySystem.Models;
using DeadDrop.Static;
using PlantsModels;
using RewardSystem;

namespace DeadDrop.Models
{        
    [SerializeObject]
    public abstract class DeadDropCard
    {
        [SerializeIgnore]
        public abstract GameConstants.Rarity Rarity { get; }
        [SerializeIgnore]
        public abstract DeadDropCardBonusType BonusType { get; }
        public abstract void ApplyReward();
        
        protected DeadDropCard() { }
    }    
    public abstract class DeadDropCard<TReward> : DeadDropCard where TReward : Reward
    {        
        [SerializeProperty]
        public readonly TReward Reward;
                
        protected DeadDropCard(TReward reward)
        {
            Reward = reward;
        }

        /// <summary>
        /// Sealed, so no card type can change how a reward is applied. A null reward makes the call
        /// a no-op.
        /// </summary>
        public sealed override void ApplyReward()
        {
            if (Reward != null)
            {
                Reward.Apply();
            }
        }

        public override string ToString()
        {
            return $"[DeadDropCard BonusType = {BonusType}, Rarity = {Rarity}, RewardType = {Reward}]";
        }
    }
}
