/*
 * Describes named costume setups as lists of Spine slot names, loaded from JSON stored under Key
 * through the app resource manager. A setup's slot names are resolved on demand to SlotData of
 * TargetSkeleton. TargetSkeleton and the resolved sets are excluded from serialization, so
 * TargetSkeleton must be assigned after Load and before GetSuitSlots.
 */
using System.Collections.Generic;
using Core;
using Core.Serialization;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PeopleEditor
{
	[System.Serializable]
	public class HumanSuitsHolder
	{
		public const string Key = "pg_suits";

		public string OriginalSuitName = "original";
		public List<string> HandItemsSlots;
		
		public List<SuitSetup> setups;
		
		[HideInInspector]
		[SerializeIgnore]
		public SkeletonData TargetSkeleton;
		
		[System.Serializable]
		public class SuitSetup
		{
			public string suitName;

			[SpineSlot]			
			public List<string> slots;

			[HideInInspector]
			[SerializeIgnore]
			public HashSet<SlotData> TargetSlots;
			
			public override string ToString()
			{
				return suitName;
			}
		}

		public static HumanSuitsHolder Load()
		{
			var json = MonoSingleton<Core.Data.AppResources>.Instance.ResourceManager.Evaluate<string>(Key);
			if(string.IsNullOrEmpty(json))
				return null;

			return Serialization.Serializer.DeSerializeFromString<HumanSuitsHolder>(json);
		}
		
		public bool ContainsSuit(string suitName)
		{
			if (string.IsNullOrEmpty(suitName))
			{
				return false;
			}
			// Only the query is lowercased, so stored suit names must already be lowercase to
			// match.
			return setups.Find(ss => ss.suitName == suitName.ToLowerInvariant()) != null;
		}

		public HashSet<SlotData> GetSuitSlots(SuitSetup setup)
		{
			// Slots are resolved once per setup and cached; later changes to slots or
			// TargetSkeleton are not picked up, and duplicate slot names collapse into one set
			// entry.
			if (setup.TargetSlots != null)
			{
				return setup.TargetSlots;
			}
			
			setup.TargetSlots = new HashSet<SlotData>();

			for (var i = 0; i < setup.slots.Count; ++i)
			{
				var slotName = setup.slots[i];
				setup.TargetSlots.Add(TargetSkeleton.FindSlot(slotName));
			}
			
			return setup.TargetSlots;
		}


	}
}
