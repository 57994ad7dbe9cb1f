/*
 * Holds an optional soft-currency entry and an optional XP entry, each with an integer weight.
 * GenerateRewards makes a weighted random pick among them and flags the winner through the private
 * IExistable interface. CleanupNonExistReward then nulls every entry that was not flagged, so the
 * two are meant to be called in that order. ToDistribution and ToBaseReward convert what remains
 * into RewardSystem rewards.
 */
using System;
using Core.Serialization;
using RewardSystem;
using UnityEngine;

namespace QuestsSystem
{
    [SerializeObject]
    public class QuestReward : ICloneable
    {
        /// <summary>
        /// Private and implemented explicitly, so the Exists flag can only be reached inside
        /// QuestReward.
        /// </summary>
        private interface IExistable
        {
            bool Exists { get; set; }
            int Probability { get; }
        }
        
        [SerializeProperty]
        private SoftCurrencyReward TheSoftCurrency;
        [SerializeProperty]
        private XpReward TheXp;
        
        public abstract class ProbabilityReward : IExistable
        {
            /// <summary>
            /// Probability of getting quest reward (in percents)
            /// </summary>
            public int Probability = 100;
            
            /// <summary>
            /// FillCopy does not copy Exists, so every clone starts unflagged.
            /// </summary>
            bool IExistable.Exists { get; set; }

            int IExistable.Probability => Probability;
            
            protected abstract int Count { get; }
            public override string ToString()
            {
                return string.Format("{0}: {1} - {2}%", GetType().Name, Count.ToString(), Probability);
            }
            protected void FillCopy(ProbabilityReward copy)
            {
                copy.Probability = Probability;
            }
        }

        public class SoftCurrencyReward : ProbabilityReward
        {
            public int Value;
            
            protected override int Count => Value;
            public SoftCurrencyReward Clone()
            {
                var copy = new SoftCurrencyReward
                {
                    Value = Value
                };
                FillCopy(copy);
                return copy;
            }
        }

        public class XpReward : ProbabilityReward
        {
            public int Value;
            
            protected override int Count => Value;

            public XpReward Clone()
            {
                var copy = new XpReward
                {
                    Value = Value
                };
                FillCopy(copy);
                return copy;
            }
        }
        
        #region Clone

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
        /// <summary>
        /// Order is soft currency, then XP, and either slot may be null.
        /// </summary>
        private IExistable[] GetAllRewards()
        {
            return new IExistable[] {TheSoftCurrency, TheXp};
        }

        /// <summary>
        /// Returns false if either entry is null. Otherwise the weights are summed, a number is
        /// drawn in [0, sum) and the running total picks the entry. Example: with soft currency 70
        /// and XP 30, draws 0 to 69 flag soft currency and 70 to 99 flag XP. If all weights are
        /// zero, nothing is flagged and the method still returns true.
        /// </summary>
        public bool GenerateRewards()
        {
            var rewards = GetAllRewards();
            if (rewards == null || rewards.Length == 0)
                return false;
            for (var i = 0; i < rewards.Length; i++)
            {
                if (rewards[i] == null)
                    return false;
            }
            var max = 0;
            for(var i=0; i<rewards.Length; i++)
            {
                max += rewards[i].Probability;
            }
            var index = UnityEngine.Random.Range(0, max);
            var max1 = 0;
            for (var i = 0; i < rewards.Length; i++)
            {
                max1 += rewards[i].Probability; 
                if (index < max1)
                {
                    rewards[i].Exists = true;
                    break;
                }
            }
            return true;
        }

        public void CleanupNonExistReward()
        {
            Cleanup(ref TheSoftCurrency);
            Cleanup(ref TheXp);
        }
        public SoftCurrencyReward SoftCurrency
        {
            get { return TheSoftCurrency; }
        }
        public XpReward XP
        {
            get { return TheXp; }
        }

        /// <summary>
        /// The ref parameter lets the field itself be set to null, not just a local copy.
        /// </summary>
        private void Cleanup<TReward>(ref TReward reward) 
            where TReward : ProbabilityReward
        {
            if (reward == null)
                return;
            if (!((IExistable)reward).Exists)
                reward = null;
        }

        /// <summary>
        /// The new object is filled inside the class, so the private fields can be set directly.
        /// Exists flags are not carried over.
        /// </summary>
        public QuestReward Clone()
        {
            return new QuestReward
            {
                TheSoftCurrency = TheSoftCurrency != null ? TheSoftCurrency.Clone() : null,
                TheXp = TheXp != null ? TheXp.Clone() : null
            };
        }
        public override string ToString()
        {
            return string.Format("Rewards: XP: {0}; SC: {1}", 
                TheXp != null ? TheXp.ToString() : "<none>",
                TheSoftCurrency != null ? TheSoftCurrency.ToString() : "<none>");
        }
        /// <summary>
        /// Generate new reward distribution to use for Quests Generate ().
        /// </summary>
        /// <returns>The new distribution of rewords for Quests</returns>
        public DistributionTable<Reward> ToDistribution()
        {
            // XP is added before soft currency, and each entry's Probability becomes its slot
            // weight.
            var result = new DistributionTable<Reward>();
            if (XP != null)
            {
                result.AddSlot(XP.Probability, new XPReward(XP.Value)); 
            }
            if (TheSoftCurrency != null)
            {
                // The full name is needed here because the nested SoftCurrencyReward hides the
                // RewardSystem type of the same name.
                result.AddSlot(TheSoftCurrency.Probability, new RewardSystem.SoftCurrencyReward(TheSoftCurrency.Value));
            }
            return result;
        }

        /// <summary>
        /// Converts a reward by far.
        /// </summary>
        /// <returns></returns>
        public Reward ToBaseReward()
        {
            // XP wins when both entries are present. Returns null when both are null.
            if (XP != null)
            {
                return new XPReward(XP.Value);
            }
            if (TheSoftCurrency != null)
            {
                return new RewardSystem.SoftCurrencyReward(SoftCurrency.Value);
            }
            return null;
        }
    }
}
