/*
 * Apply resolves the dead-drop controller at that moment and adds Count suitcases; the private
 * constructor leaves Count at zero.
 */
using DeadDrop;
using DependecyInjection;

namespace RewardSystem
{
    /// <summary>
    /// Gives Count unpurchased dead-drop cases.
    /// </summary>
    public class DeadDropReward : CountableReward
    {
        private DeadDropReward() : base(0) { }

        public DeadDropReward(int count) : base(count) { }

        public override void Apply()
        {
            DependencyResolver<IDeadDropController>.Resolve().AddSuitCases(Count);
        }
    }
}
