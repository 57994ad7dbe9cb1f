/*
 * Holds what a recon run has collected: a fixed number of slots, each holding either an inventory
 * item type or a plant seed stack, plus a soft currency counter. Slots are filled in order through
 * a cursor, so the first Count slots are the occupied ones. Additions past the last slot are
 * dropped silently. Init rebuilds the contents from a saved ReconBagState and GetState writes them
 * back, while Clear resets every slot and zeroes the currency.
 */
using System;
using Core.Data;
using DependecyInjection;
using InventorySystem.Models;
using PlantsModels;

namespace GameRolesBehaviourSystem
{
	public class ReconBag
	{
		/// <summary>
		/// Each constructor sets exactly one of the two fields and leaves the other null. GetState
		/// tells the two kinds apart by checking Item first, then Seed.
		/// </summary>
		public class ItemContainer
		{
			public ItemType Item;
			public PlantSeed Seed;

			public ItemContainer(ItemType item)
			{
				Item = item;
			}

			public ItemContainer(PlantSeed seed)
			{
				Seed = seed;
			}
		}

		private readonly SlotCollection<ItemContainer> _items;
		/// <summary>
		/// Index of the next free slot, which is also the number of filled slots.
		/// </summary>
		private int _current;
		private IPlantingController _planting;
		private readonly IntProperty _softCurrency = new IntProperty();

		public ReconBag(int itemsCapacity)
		{
			_items = new SlotCollection<ItemContainer>(itemsCapacity);
		}

		public IReadOnlyProperty<int> SoftCurrency { get { return _softCurrency; } }

		public IReadonlySlotCollection<ItemContainer> Items
		{
			get { return _items; }
		}

		public int Count { get { return _current; } }

		/// <summary>
		/// Becomes true once the cursor reaches _items.Count, the same limit that AddItem and
		/// AddSeed check. For example, a capacity of 4 followed by four adds makes the bag full.
		/// </summary>
		public bool IsFull { get { return Count == _items.Count; } }

		public void Init(ReconBagState state)
		{
			// On a null state the method returns before resolving _planting, so AddSeed resolves
			// it on demand.
			if (state == null)
			{
				return;
			}
			_planting = DependencyResolver<IPlantingController>.Resolve();
			// Init does not clear the bag, so restored slots are appended after whatever it
			// already holds. An item name takes precedence over a seed. A slot with neither is
			// skipped and later slots move down: saved slots [item, empty, seed] become bag slots
			// 0 and 1.
			foreach (var slotState in state.Slots)
			{
				if (!String.IsNullOrEmpty(slotState.ItemTypeName))
				{
					AddItem(slotState.ItemTypeName);
				}
				else if (slotState.Seed != null)
				{
					AddSeed(slotState.Seed.StrainName, slotState.Seed.Amount);
				}
			}
			// Replaces the balance with the saved value rather than adding to it.
			_softCurrency.Set(state.SoftCurrency, false);
		}

		public ReconBagState GetState()
		{
			var state = new ReconBagState();
			foreach (var item in _items.EnumerateValues())
			{
				if (item.Item != null)
				{
					state.AddItem(item.Item.Id);
				}
				else if (item.Seed != null)
				{
					// Each seed is saved as its strain name plus its current count.
					state.AddSeed(item.Seed.Strain.StrainName, item.Seed.Count.Value);
				}
			}
			state.SoftCurrency = SoftCurrency.Value;
			return state;
		}

		public void AddSoftCurrency(int count)
		{
			// There is no range check: a negative count lowers the balance and can take it below
			// zero.
			_softCurrency.Set(_softCurrency.Value + count);
		}

		public void AddItem(string ItemId)
		{
			// On a full bag the item is dropped without any error, so callers that care should
			// check IsFull first.
			if (_current == _items.Count)
			{
				return;
			}
			var staticData = Game.Controller.StaticData;
			var itemType = staticData.Inventory.GetItemType(ItemId);
			var item = new ItemContainer(itemType);
			// The post-increment fills the slot at the current index and then advances. For
			// example, with _current at 2, slot 2 is filled and _current becomes 3.
			_items.Set(_current++, item);
		}

		public void AddSeed(string StrainName, int amount)
		{
			if (_current == _items.Count)
			{
				return;
			}
			if (_planting == null)
			{
				_planting = DependencyResolver<IPlantingController>.Resolve();
			}

			var strain = _planting.GetStrain(StrainName);
			var seed = new PlantSeed(strain, amount);
			var item = new ItemContainer(seed);
			_items.Set(_current++, item);
		}

		public void Clear()
		{
			// Resets every slot, not only the first Count slots, then rewinds the cursor so the
			// next add goes to slot 0.
			for (var i = 0; i < _items.Count; i++)
			{
				_items.Reset(i);
			}
			_current = 0;
			_softCurrency.Set(0);
		}
	}
}
