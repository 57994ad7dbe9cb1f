/*
 * Maps a reward's runtime type to an icon sprite and its anchored position, held in two parallel
 * arrays that share one index.
 */
using RewardSystem;
using UnityEngine;

public class RewardIconHolder : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _rewardIcons;
    [SerializeField]
    private Vector2[] _rewardIconPositions;

    public Sprite GetSpriteByRewardsType(Reward reward)
    {
        // Soft currency maps to 0, dead drop to 1 and XP to 2; any other reward type falls back to
        // index 0.
        var index = 0;

        if (reward is SoftCurrencyReward)
        {
            index = 0;
        }
        else if (reward is DeadDropReward)
        {
            index = 1;
        }
        else if (reward is XPReward)
        {
            index = 2;
        }

        return _rewardIcons[index];
    }

    public Vector2 GetSpritePositionByRewardsType(Reward reward)
    {
        // Uses the same index mapping as GetSpriteByRewardsType, so both arrays must stay in
        // matching order.
        var index = 0;

        if (reward is SoftCurrencyReward)
        {
            index = 0;
        }
        else if (reward is DeadDropReward)
        {
            index = 1;
        }
        else if (reward is XPReward)
        {
            index = 2;
        }
		
        return _rewardIconPositions[index];
    }
}
