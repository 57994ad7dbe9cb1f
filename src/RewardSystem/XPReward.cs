/*
 * Reward that, when applied, adds Count experience through the experience controller resolved at
 * that moment.
 */
using DependecyInjection;

namespace RewardSystem
{
    public class XPReward : CountableReward
    {
        private XPReward() : base(0) { }

        public XPReward(int count) : base(count) { }

        public override void Apply()
        {
            DependencyResolver<IExperienceController>.Resolve().AddExperience(Count);
        }
    }
}
