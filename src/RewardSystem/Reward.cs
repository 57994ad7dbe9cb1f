using Core.Serialization;

namespace RewardSystem
{
    /// <summary>
    /// What a quest, a level or a dead-drop card gives. Apply hands it to the current user; only
    /// the marked members are saved, so objects are kept by id and found again when needed.
    /// </summary>
    [SerializeObject]
    public abstract class Reward
    {
        public abstract void Apply();

        public Reward Clone()
        {
            return (Reward) MemberwiseClone();
        }
    }
}
