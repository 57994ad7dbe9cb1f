using Core.Serialization;
using DependecyInjection;

namespace RewardSystem
{
    /// <summary>
    /// Makes the celebrity the player's own. Saved by id; the human is looked up in the pool on
    /// first use.
    /// </summary>
    public class CelebrityReward : Reward
    {
        private IHuman _human;

        private CelebrityReward() { }

        public CelebrityReward(IHuman human, string humanId)
        {
            _human = human;
            HumanId = humanId;
        }

        [SerializeProperty]
        public string HumanId { get; private set; }

        public IHuman Human
        {
            get
            {
                if (_human == null && !string.IsNullOrEmpty(HumanId))
                    _human = DependencyResolver<IHumanPoolController>.Resolve().GetHuman(HumanId);
                return _human;
            }
        }

        /// <summary>
        /// A celebrity already owned stays as it is.
        /// </summary>
        public override void Apply()
        {
            if (Human != null && !Human.Purchased.Value)
                Human.SetPurchased();
        }
    }
}
