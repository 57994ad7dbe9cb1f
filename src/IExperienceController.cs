/*
 * Player level and experience as read-only properties, with a LevelChanged event, the maximum
 * level, the experience needed for the next level and each level's rewards. Experience is added
 * directly or as a pickup from a positioned source, and ClaimLevel takes a level number.
 */
using System;
using System.Collections.Generic;
using RewardSystem;

public interface IExperienceController
{
    event Action<int> LevelChanged;

    IReadOnlyProperty<int> CurrentLevel { get; }

    IReadOnlyProperty<int> CurrentExperience { get; }

    int MaxLevel { get; }

    void AddExperience(int exp);

    PickupXP AddExperianceViaPickup(IPositionable source, ExperienceType type);

    void ClaimLevel(int level);

    int GetNextLevelExperience(int level);

    List<Reward> GetRewardsForLevel(int level);
}
