/*
 * Base for rewards that give an amount: Count is saved with the reward, and ToString shows the
 * type name and the count.
 */
using Core.Serialization;

namespace RewardSystem
{
    public abstract class CountableReward : Reward
    {
        protected CountableReward(int count)
        {
            Count = count;
        }

        [SerializeProperty]
        public int Count { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", GetType().Name, Count);
        }
    }
}
