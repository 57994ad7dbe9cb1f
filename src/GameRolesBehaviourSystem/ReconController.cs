/*
 * Generates recon events from probability tables in static data, and works out their rewards,
 * cooldowns and chase or fight outcomes. Init must run before event generation or cooldown
 * lookups. It resolves the user controller, loads flags from the saved ReconState and builds eight
 * DistributionTables whose slot indexes match the static lists they came from. GenerateEvents
 * draws one event type per step from the exploring or intimidate table, switching to the cooldown
 * tables early in a recon, and retries to avoid events the behaviour does not report as free. It
 * then attaches info text, an item or seed, or a currency amount.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Linq;
using Core.Data;
using DependecyInjection;
using GameConstants;
using InventorySystem.Models;
using PlantsModels;
using UnityEngine;

namespace GameRolesBehaviourSystem
{
	public class ReconController
	{
		/// <summary>
		/// Serves both as the retry limit in GenerateEvent and as the size of the 0–99 roll in
		/// HitChasePositiveOutcom.
		/// </summary>
		private const int kReconEventCounters = 100;

		private ReconStaticData _data;
		private DistributionTable _exploringTable;
		private DistributionTable _intimidateTable;
		private DistributionTable _exploringTableWithCooldown;
		private DistributionTable _intimidateTableWithCooldown;

		private DistributionTable _findingItemsExploringTable;
		private DistributionTable _findingItemsIntimidateTable;
		private DistributionTable _findingItemsRarityExploringTable;
		private DistributionTable _findingItemsRarityIntimidateTable;

        private GameStaticData _gameData;
        private IUserController _user;

        public Property<bool> WasMeetCopsGangs = new Property<bool>();
        public Property<bool> IsMeetCopsGangs = new Property<bool>();
        public Property<bool> WasFirstTimeFinishRecon = new Property<bool>();
		public Property<bool> IsCheatReconProbability = new Property<bool>();

		public ReconController()
		{
			
		}

		public void Init(ReconState state)
		{
			_user = DependencyResolver<IUserController>.Resolve();
			_gameData = Game.Controller.StaticData;
			_data = _gameData.Recon;
			WasMeetCopsGangs.Set(state.WasMeetCopsGangs, false);
			IsCheatReconProbability.Set(state.IsCheatReconProbability, false);
			WasFirstTimeFinishRecon.Set(state.WasFirstTimeFinishRecon, false);

			// Each table gets one slot per list entry, in list order, so the index returned by
			// Hit() points into that same list. For example, Hit() returning 1 selects
			// ExploringEventsProbs[1].Type.
			_exploringTable = new DistributionTable();
			for (var i = 0; i < _data.ExploringEventsProbs.Count; i++)
				_exploringTable.AddSlot(_data.ExploringEventsProbs[i].Prob);

			_intimidateTable = new DistributionTable();
			for (var i = 0; i < _data.IntimidateEventsProbs.Count; i++)
				_intimidateTable.AddSlot(_data.IntimidateEventsProbs[i].Prob);


			_exploringTableWithCooldown = new DistributionTable();
			for (var i = 0; i < _data.ExploringEventsProbsWithCooldown.Count; i++)
				_exploringTableWithCooldown.AddSlot(_data.ExploringEventsProbsWithCooldown[i].Prob);

			_intimidateTableWithCooldown = new DistributionTable();
			for (var i = 0; i < _data.IntimidateEventsProbsWithCooldown.Count; i++)
				_intimidateTableWithCooldown.AddSlot(_data.IntimidateEventsProbsWithCooldown[i].Prob);


			_findingItemsExploringTable = new DistributionTable();
			for (var i = 0; i < _data.FindingItemsProbsExploring.Count; i++)
				_findingItemsExploringTable.AddSlot(_data.FindingItemsProbsExploring[i].Prob);

			_findingItemsIntimidateTable = new DistributionTable();
			for (var i = 0; i < _data.FindingItemsProbsIntimidate.Count; i++)
				_findingItemsIntimidateTable.AddSlot(_data.FindingItemsProbsIntimidate[i].Prob);


			_findingItemsRarityExploringTable = new DistributionTable();
			for (var i = 0; i < _data.FindingRarityItemsExploring.Count; i++)
				_findingItemsRarityExploringTable.AddSlot(_data.FindingRarityItemsExploring[i].Prob);

			_findingItemsRarityIntimidateTable = new DistributionTable();
			for (var i = 0; i < _data.FindingRarityItemsIntimidate.Count; i++)
				_findingItemsRarityIntimidateTable.AddSlot(_data.FindingRarityItemsIntimidate[i].Prob);
		}

		public ReconState GetState()
		{
			return new ReconState {
				WasMeetCopsGangs = IsMeetCopsGangs.Value,
				IsCheatReconProbability = IsCheatReconProbability.Value,
				WasFirstTimeFinishRecon = WasFirstTimeFinishRecon.Value
			};
		}

		#region Logic
		public ReconEvent GenerateEvent(CrewReconBehaviour bHuman, int updateTime, int offsetTime)
		{
			// Builds a one-element list at offsetTime and returns its only event.
			var list = GenerateEvents(bHuman, 1, updateTime, offsetTime);
			return list[0];
		}

		public List<ReconEvent> GenerateEvents(CrewReconBehaviour bHuman, int count, int updateTime, int offsetTime)
		{
			var events = new List<ReconEvent>();
			for (var i = 0; i < count; i++)
			{
				// Offsets grow by updateTime per event. With updateTime 10 and offsetTime 5, three
				// events get offsets 5, 15 and 25.
				var offset = i * updateTime + offsetTime;
				var e = GenerateEvent(bHuman, offset);
				events.Add(e);
			}
			return events;
		}

		private ReconEvent GenerateEvent(CrewReconBehaviour bHuman, int timeOffset)
		{
			// При случае пытаемся не посторяться.
			var reconType = bHuman.Type;
			var eventType = HitEventType(bHuman);
			var freeEvents = bHuman.GetFreeEvents();
			// Redraws up to 100 times until the type is among the free events. If every redraw
			// misses, the last drawn type is used anyway.
			for (var i = 0; i < kReconEventCounters; i++)
			{
				if (freeEvents.Contains(eventType))
				{
					break;
				}
				eventType = HitEventType(bHuman);
			}
			// The event is recorded on the behaviour even when the retries ran out.
			bHuman.HappenedEvent(eventType);
			var e = new ReconEvent(eventType);
			if (eventType == ReconEventTypes.NothingHapends)
			{
				var infoType = _data.InfoData.HitRegularReconInfos();
				// A result of 0 from HitRegularReconInfos falls back to CommonPhrase.
				if (infoType == 0)
				{
					infoType = RegularInfosType.CommonPhrase;
				}
				var uniqueList = bHuman.GetLastRegularInfos(infoType);
				e.Info = _data.InfoData.GetRegularReconInfo(uniqueList, infoType);
			}
			else if (eventType == ReconEventTypes.MeetTheCop)
			{
				e.Info = _data.InfoData.GetMeetCopInfo(MeetEventTypes.Met);
			}
			else if (eventType == ReconEventTypes.MeetTheGang)
			{
				e.Info = _data.InfoData.GetMeetGangInfo(MeetEventTypes.Met);
			}
			else if (eventType == ReconEventTypes.GetItem)
			{
				// Replaces the event built above with a new one carrying the item id, amount and
				// info.
				e = HitItemEvent(reconType);
			}
			else if (eventType == ReconEventTypes.GetSoftCurrency)
			{
				// The user's level minus one is passed as the currency range index, so level 1
				// uses range 0.
				e = HitCurrencyEvent(_user.Experience.CurrentLevel.Value - 1);
			}
			else
			{
				// Any type other than the five handled here throws, so every Type listed in the
				// event tables must be one of them.
				throw new NotSupportedException();
			}

			return e;
		}

		private ReconEventTypes HitEventType(CrewReconBehaviour bHuman)
		{
			// The cooldown check is repeated on every draw, including retries.
			var isCooldownForMeeting = ItIsCooldownForMeeting(bHuman);
			if (bHuman.Type == ReconTypes.Exploring)
			{
				if (isCooldownForMeeting)
				{
					var index = _exploringTableWithCooldown.Hit();
					return _data.ExploringEventsProbsWithCooldown[index].Type;
				}
				var index2 = _exploringTable.Hit();
				return _data.ExploringEventsProbs[index2].Type;
			}
			if (bHuman.Type == ReconTypes.Intimidate)
			{
				if (isCooldownForMeeting)
				{
					var index = _intimidateTableWithCooldown.Hit();
					return _data.IntimidateEventsProbsWithCooldown[index].Type;
				}
				var index2 = _intimidateTable.Hit();
				return _data.IntimidateEventsProbs[index2].Type;
			}
			// ReconTypes.None, or any type other than Exploring and Intimidate, throws here.
			throw new ArgumentException();
		}

		private bool ItIsCooldownForMeeting(CrewReconBehaviour bHuman)
		{
			if (bHuman.Type == ReconTypes.None) return false;
			var seconds = bHuman.Type == ReconTypes.Exploring ? _data.ExploringCooldownTimeForMeeting : _data.IntimidateCooldownTimeForMeeting;
			// The seconds are converted to ticks for comparison with ReconDuration. For example,
			// 60 seconds is 600,000,000 ticks, and the cooldown tables apply while ReconDuration
			// is at or below that value.
			return bHuman.ReconDuration <= TimeSpan.FromSeconds(seconds).Ticks;
		}

		private ReconEvent HitItemEvent(ReconTypes reconType)
		{
			var e = new ReconEvent(ReconEventTypes.GetItem);
			var foundingItemTypeRndIndex = -1;
			var foundingRarityItemRndIndex = -1;
			var rarity = Rarity.Common;

			var foundingType = FindingItemTypes.None;
			// Other recon types keep foundingType None and Common rarity.
			if (reconType == ReconTypes.Exploring)
			{
				foundingItemTypeRndIndex = _findingItemsExploringTable.Hit();
				foundingType = _data.FindingItemsProbsExploring[foundingItemTypeRndIndex].Type;

				foundingRarityItemRndIndex = _findingItemsRarityExploringTable.Hit();
				rarity = _data.FindingRarityItemsExploring[foundingRarityItemRndIndex].Rarity;
			}
			else if (reconType == ReconTypes.Intimidate)
			{
				foundingItemTypeRndIndex = _findingItemsIntimidateTable.Hit();
				foundingType = _data.FindingItemsProbsIntimidate[foundingItemTypeRndIndex].Type;

				foundingRarityItemRndIndex = _findingItemsRarityIntimidateTable.Hit();
				rarity = _data.FindingRarityItemsIntimidate[foundingRarityItemRndIndex].Rarity;
			}


			if (foundingType == FindingItemTypes.InterriorItem)
			{
				var items = _gameData.Inventory.GetItemTypes(ItemCategories.BuildingEquipment, rarity);
				// UnityEngine.Random.Range with int arguments excludes the maximum, so the index
				// falls between 0 and Count−1.
				var index = UnityEngine.Random.Range(0, items.Count);
				e.ItemId = items[index].Id;
			}
			else if (foundingType == FindingItemTypes.ItemInHand)
			{
				var items = _gameData.Inventory.GetItemTypes(ItemCategories.HandItem, rarity);
				var rndIndex = UnityEngine.Random.Range(0, items.Count);
				e.ItemId = items[rndIndex].Id;
			}
			else if (foundingType == FindingItemTypes.Outfit)
			{
				var items = _gameData.Inventory.GetItemTypes(ItemCategories.Outfit, rarity);
				var rndIndex = UnityEngine.Random.Range(0, items.Count);
				e.ItemId = items[rndIndex].Id;
			}
			else if (foundingType == FindingItemTypes.UnlockedSeeds)
			{
				var items = GetUnlockedUserSeeds();
				var rndIndex = UnityEngine.Random.Range(0, items.Count);
				e.ItemId = items[rndIndex].StrainName;
			}

			// For None, only an error is logged: ItemId stays unset and Amount becomes 1 further
			// down.
			if (foundingType == FindingItemTypes.None)
			{
				Debug.LogError("[RECON] Found items type is NONE.");
			}

			if (foundingType == FindingItemTypes.UnlockedSeeds)
			{
				var data = _data.SeedDropRange.GetSeedRange(_user.Experience.CurrentLevel.Value - 1);
				// The int Range excludes Max. With Min 2 and Max 5 the amount is 2, 3 or 4.
				var amount = UnityEngine.Random.Range(data.Min, data.Max);
				e.Amount = amount;
			}
			else
			{
				e.Amount = 1;
			}

			e.Info = _data.InfoData.GetItemInfo(foundingType, e.ItemId, e.Amount);
			e.ItemType = foundingType;


			return e;
		}

		/// <summary>
		/// Builds a fresh list on each call from every strain the planting controller knows.
		/// </summary>
		private IReadonlyList<PlantStrain> GetUnlockedUserSeeds()
		{
			var list = new EList<PlantStrain>();
			var planting = DependencyResolver<IPlantingController>.Resolve();
			var level = Game.Controller.User.Experience.CurrentLevel;
			foreach (var seed in planting.Strains)
			{
				// Includes strains up to one level above the user's current level. At level 3,
				// strains with unlock level 4 or lower qualify.
				if (seed.UnlockLevel <= level.Value + 1)
				{
					list.Add(seed);
				}
			}
			return list;
		}

		private ReconEvent HitCurrencyEvent(int level)
		{
			var data = _data.SoftCurencyDropRange.GetCurrencyRange(level);
			// Like the seed amount, Max is excluded. A range of 10–20 yields 10 through 19.
			var rndMoneyCount = UnityEngine.Random.Range(data.Min, data.Max);

			var e = new ReconEvent(ReconEventTypes.GetSoftCurrency) {
				Info = _data.InfoData.GetSoftCurrencyInfo(rndMoneyCount),
				Amount = rndMoneyCount
			};
			return e;
		}

		public int GetBagCapacity(CrewReconBehaviour reconer)
		{
			//base on reconer strenght
			var strenght = reconer.Controller.Strength.Value;
			// Strength is clamped into the capacity table. With five entries, a strength of 9 uses
			// index 4 and a negative strength uses index 0.
			var index = Mathf.Clamp(strenght, 0, _data.InventoryCapacityData.Count-1);
			var capacity = _data.InventoryCapacityData[index];

			return capacity;
		}

		public bool HitChasePositiveOutcom(CrewReconBehaviour reconer)
		{
			var intelligence = reconer.Controller.Intelligence.Value;
			var probability = _data.GetPositiveCopsOutcomProbability(intelligence);
			// The roll is 0–99, so the probability acts as a percentage. A probability of 30
			// succeeds on rolls 0 to 29.
			var rndValue = UnityEngine.Random.Range(0, kReconEventCounters);
			if (rndValue < probability)
			{
				return true;
			}
			return false;
		}

		public bool HitFightPositiveOutcom(CrewReconBehaviour reconer)
		{
			// The cheat flag is read from Game.Controller.Recon, not from this instance's own
			// property.
			if (Game.Controller.Recon.IsCheatReconProbability.Value)
			{
				return true;
			}

			return HitChasePositiveOutcom(reconer);
		}
		#endregion

		public long Now()
		{
			// Local wall-clock ticks, unlike NowRealGame, which returns game-time seconds.
			return DateTime.Now.Ticks;
		}

		public int NowRealGame()
		{
			return Game.Controller.Time.RealSeconds.Value;
		}

		public int GetCooldownForReconEvent(ReconEventTypes type, ReconTypes reconType)
		{
			// Stays 0 when the recon type matches neither list or no entry exists for the event.
			var cooldown = 0;
			if (reconType == ReconTypes.Exploring)
			{
				var e = _data.ReconEventCooldownDataExploring.Find(data => data.Event == type);
				if (e != null)
				{
					cooldown = e.Cooldown;
				}
			}
			else if (reconType == ReconTypes.Intimidate)
			{
				var e = _data.ReconEventCooldownDataIntimidate.Find(data => data.Event == type);
				if (e != null)
				{
					cooldown = e.Cooldown;
				}
			}
			return cooldown;
		}

		public int GetCooldownForReconEventPeople(ReconEventTypes type, ReconTypes reconType, IHuman human)
		{
			var cooldown = GetCooldownForReconEvent(type, reconType);
			var skillCooldown = _data.GetAdditionalCooldown(human.Speed.Value);
			var fullCooldown = 0;
			// None and NothingHapends always get 0. Other events get the base cooldown plus the
			// speed-based extra, for example 30 + 5 = 35.
			if (type != ReconEventTypes.None && type != ReconEventTypes.NothingHapends)
			{
				fullCooldown = cooldown + skillCooldown;
			}

            return fullCooldown;
		}
	}
}
