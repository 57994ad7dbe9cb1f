using System.Collections.Generic;
using RewardSystem;

public class UserExperienceStaticData
{
    public int MaxUserLevel = 1;

    /// <summary>
    /// Experience needed to leave each level, indexed by the level itself.
    /// </summary>
    public List<int> ExperiencePerLevel = new List<int>();

    /// <summary>
    /// Experience per action, indexed by level - 1.
    /// </summary>
    public List<int> HarvestingExpByLevel = new List<int>();

    public List<int> CelebrityFindExpByLevel = new List<int>();

    public List<LevelRewards> RewardPerLevel = new List<LevelRewards>();

    public class LevelRewards
    {
        public int Level;

        public List<Reward> Rewards = new List<Reward>();
    }
}
