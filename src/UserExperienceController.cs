using System;
using System.Collections.Generic;
using DependecyInjection;
using Toolbox;
using Core.Messaging;
using Core.Data;
using RewardSystem;
using QuestsSystem;
using PlantsModels;
using UnityEngine;

/// <summary>
/// User experience controller impl
/// </summary>
public class UserExperienceController : IDeInitializable, IExperienceController, IController<UserExperienceState, UserExperienceStaticData>, IStateOwner<UserExperienceState>
{
	private readonly IntProperty _level = new IntProperty();
	private readonly IntProperty _experience = new IntProperty();

	private UserExperienceStaticData _staticData;

	/// <summary>
	/// Level changed event
	/// </summary>
	public event Action<int> LevelChanged;


	#region IExperienceController

	/// <summary>
	/// Current player level
	/// </summary>
	public IReadOnlyProperty<int> CurrentLevel
	{
		get { return _level; }
	}

	/// <summary>
	/// Current player experience
	/// </summary>
	public IReadOnlyProperty<int> CurrentExperience
	{
		get { return _experience; }
	}

	/// <summary>
	/// Max possible level of player
	/// </summary>
	public int MaxLevel
	{
		get { return _staticData.MaxUserLevel; }
	}

	/// <summary>
	/// Is player already at max level
	/// </summary>
	public bool IsMaxLevel
	{
		// Equality test against the cap. Init clamps the stored level into 1..MaxUserLevel.
		get { return _level == _staticData.MaxUserLevel; }
	}

	#endregion


	#region IController

	/// <summary>
	/// Init controller with given state
	/// </summary>
	/// <param name="state">State to init controller with</param>
	/// <param name="staticData">Static dictionary to init controller with</param>
	public void Init(UserExperienceState state, UserExperienceStaticData staticData)
	{
		_staticData = staticData;

		// A saved level of 0, or one above the cap, becomes 1 or the cap.
		_level.Set(Mathf.Clamp(state.Level, 1, _staticData.MaxUserLevel), false);
		// Saved experience is added rather than set, without sound. If it reaches the next
		// threshold, LevelChanged fires during Init.
		AddExperience(state.Experience, false);
	}

	#endregion IController

	#region IDeInitializable

	/// <summary>
	/// Deinit player controller
	/// </summary>
	public void DeInit()
	{
	}

	#endregion

	#region IStateOwner

	/// <summary>
	/// Get current state of controller
	/// </summary>
	/// <returns>Current state of controller</returns>
	public UserExperienceState GetState()
	{
		return new UserExperienceState()
		{
			Experience = _experience.Value,
			Level = _level.Value
		};
	}

	#endregion

	#region IExperienceController

	/// <summary>
	/// Add some exp
	/// </summary>
	/// <param name="exp">Exp to award to player</param>
	public void AddExperience(int exp)
	{
		// The sound plays only for a non-zero amount.
		AddExperience(exp, exp != 0);
	}

	public PickupXP AddExperianceViaPickup(IPositionable source, ExperienceType type)
	{
		// XP is fixed from the level at creation, not the level at completion.
		int xp = GetExperienceForAction(type);

		var pickup = new PickupXP(xp, OnPickupCompleted);
		pickup.Source = source;

		// Experience is granted only when the pickup completes, through OnPickupCompleted.
		Messaging.GlobalMessageBus.Post(this, pickup);

		return pickup;
	}

	/// <summary>
	/// Do the claim of some level
	/// </summary>
	/// <param name="level">Level to claim</param>
	public void ClaimLevel(int level)
	{
		// Subtracts the threshold of the level being left. For example, with 150 experience and
		// ExperiencePerLevel[2] = 100, claiming level 3 leaves 50.
		_level.Set(level, false);
		_experience.Set(_experience.Value - GetNextLevelExperience(level - 1), false);

		var rewards = GetRewardsForLevel(level);

		// With no rewards it returns before posting NewUserLevelMessage. Level and experience have
		// already changed by then.
		if (rewards == null || rewards.Count == 0)
			return;

		for (var i = 0; i < rewards.Count; i++)
		{
			var reward = rewards[i];
			reward.Apply();
		}

		Messaging.GlobalMessageBus.Post(this, new NewUserLevelMessage(level));
	}

	/// <summary>
	/// Legacy method for debug panel
	/// </summary>
	public void LevelUp()
	{
		if (IsMaxLevel)
			return;

		// Adds exactly the current level's threshold, which should raise LevelChanged with a delta
		// of 1.
		AddExperience(GetNextLevelExperience(_level));
	}

	/// <summary>
	/// Get required exp to level up
	/// </summary>
	/// <param name="level">Current player level</param>
	/// <returns>Exp amount required</returns>
	public int GetNextLevelExperience(int level)
	{
		// Thresholds are indexed by level itself, so ExperiencePerLevel needs at least
		// MaxUserLevel entries. At the cap, int.MaxValue stops further levelling.
		level = Mathf.Clamp(level, 1, _staticData.MaxUserLevel);

		if (level == _staticData.MaxUserLevel)
			return int.MaxValue;

		return _staticData.ExperiencePerLevel[level];
	}

	/// <summary>
	/// Get total exp award for some action when on some level
	/// </summary>
	/// <param name="actionType">Custom action type</param>
	/// <returns>Amount of expirition point is required to win</returns>
	public int GetExperienceForAction(ExperienceType actionType)
	{
		var exp = 0;
		// These tables are indexed by level - 1, unlike ExperiencePerLevel. Action types not
		// listed here give 0.
		var index = (int)(_level - 1);

		switch (actionType)
		{
			case ExperienceType.Harvesting:
				exp = _staticData.HarvestingExpByLevel[index];
				break;

			case ExperienceType.CelebrityFound:
				exp = _staticData.CelebrityFindExpByLevel[index];
				break;
		}

		return exp;
	}

	/// <summary>
	/// Returns list of rewards for specified level, or null
	/// </summary>
	public List<Reward> GetRewardsForLevel(int level)
	{
		// Takes the first entry with that level, and null when there is none.
		var rewardData = _staticData.RewardPerLevel.Find(i => i.Level == level);

		return rewardData != null ? rewardData.Rewards : null;
	}

	#endregion

	#region private

	private void OnPickupCompleted(PickupXP pickup)
	{
		AddExperience(pickup.XP);
	}


	/// <summary>
	/// Add exp with sound option, legacy shit
	/// </summary>
	/// <param name="exp">Exp to add</param>
	/// <param name="playSound"></param>
	private void AddExperience(int exp, bool playSound)
	{
		if (playSound)
		{
			ViewController.Instance.AudioManager.SoundChannel.Play("AddXP", false);
		}

		// Negative totals count as 0 for the level test.
		var newExpMax = Mathf.Clamp(_experience + exp, 0, int.MaxValue);
		var level = _level.Value;

		// At the cap it returns before storing, so experience gained at max level is discarded.
		if(level >= _staticData.MaxUserLevel)
		{
			return;
		}

		// Walks up levels while the remainder covers each threshold. For example, from level 1
		// with 250 experience, [1] = 100 and [2] = 200: it reaches level 2 with 150 left and
		// stops.
		for (var expNeed = GetNextLevelExperience(level); newExpMax >= expNeed && level < _staticData.MaxUserLevel; level++, newExpMax -= expNeed, expNeed = GetNextLevelExperience(level)) {}

		var newLevelDelta = level - _level;

		// Stores the full total. Level and experience are reduced only in ClaimLevel, so the
		// loop's local results are not kept.
		_experience.Set(_experience + exp, false);

		// Passes the number of levels gained, not the new level.
		if (newLevelDelta != 0 && LevelChanged != null)
			LevelChanged(newLevelDelta);
	}

	#endregion
}
