/*
 * Fills a freshly opened dead drop case with cards. Generate draws a rarity for each slot from the
 * static rarity tables. For each slot it then keeps drawing bonus types of that rarity, and
 * GenerateCardForBonus turns each bonus into a card by drawing from a cached source distribution:
 * strains, unpurchased celebrities, or one of three item categories. Each cache rebuilds its table
 * only when its own NeedUpdate reports stale data, and every cache's hit tracking is reset at the
 * start of each Generate call. Soft currency is both a bonus type, capped at one per call, and the
 * fallback when no bonus yields a card. The finished array is sorted by rarity.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Diagnostics;
using DependecyInjection;
using DeadDrop.Models;
using DeadDrop.Static;
using InventorySystem.Models;
using PlantsModels;
using UnityEngine;

namespace DeadDrop
{
    internal class DeadDropCardsGenerator
    {
        #region Distributions caches

        /// <summary>
        /// A non-generic base with only a protected constructor and no members of its own.
        /// </summary>
        private abstract class ObjectsDistributionCache
        {
            protected ObjectsDistributionCache() { }
        }

        /// <summary>
        /// Wraps one table whose slots come from the subclass's FillTable. TryHit first refills the
        /// table whenever NeedUpdate says it is stale, and only then draws.
        /// </summary>
        private abstract class ObjectsDistributionCache<TObject> : ObjectsDistributionCache
        {
            private readonly UniqueHitsDistributionTable<TObject> _table = new UniqueHitsDistributionTable<TObject>();

            protected ObjectsDistributionCache() { }

            protected abstract bool NeedUpdate { get; }

            private void UpdateTable()
            {
                // Cleared first so that a rebuild replaces the slots rather than appending to
                // them.
                _table.Clear();
                FillTable(_table);
            }

            protected abstract void FillTable(UniqueHitsDistributionTable<TObject> table);

            public void ResetHitsMap()
            {
                _table.ResetHitsMap();
            }

            /// <summary>
            /// Returns false with a default result whenever HasAvailableSlots reports none, for
            /// example when FillTable found no qualifying objects.
            /// </summary>
            public bool TryHit(out TObject result)
            {
                if (NeedUpdate)
                    UpdateTable();

                if (!_table.HasAvailableSlots())
                {
                    result = default(TObject);
                    return false;
                }

                result = _table.DataHit();
                return true;
            }

            /// <summary>
            /// The filter is set as the table's condition callback only for this one draw and
            /// cleared afterwards, so later unfiltered TryHit calls are not restricted by it.
            /// </summary>
            public bool TryHit(out TObject result, Func<TObject, bool> filter)
            {
                _table.ConditionCheckCallback = filter;
                bool isHit = TryHit(out result);
                _table.ConditionCheckCallback = null;

                return isHit;
            }
        }

        /// <summary>
        /// Offers every strain whose UnlockLevel is at most one above the player's level. At level
        /// 4, a strain unlocking at 5 qualifies and one unlocking at 6 does not. The table is
        /// rebuilt whenever the current level differs from the level it was last filled for.
        /// </summary>
        private class StrainsDistribution : ObjectsDistributionCache<PlantStrain>
        {
            /// <summary>
            /// Starts at -1 so that the first TryHit fills the table for any non-negative level.
            /// </summary>
            private int _lastUserLevelUpdated = -1;

            public StrainsDistribution() { }

            protected override bool NeedUpdate => UserLevel != _lastUserLevelUpdated;

            protected override void FillTable(UniqueHitsDistributionTable<PlantStrain> table)
            {
                IPlantingController plantingController = DependencyResolver<IPlantingController>.Resolve();

                int userLevel = UserLevel;
                foreach (PlantStrain strain in plantingController.Strains)
                {
                    if (strain.UnlockLevel <= userLevel + 1)
                        table.AddSlot(1f, strain);
                }

                // Recorded after filling, so NeedUpdate stays false until the level changes.
                _lastUserLevelUpdated = userLevel;
            }

            /// <summary>
            /// Draws only strains whose rarity equals the card's rarity.
            /// </summary>
            public bool TryHit(out PlantStrain result, GameConstants.Rarity rarity)
            {
                return TryHit(out result, s => s.Rarity == rarity);
            }
        }

        /// <summary>
        /// Offers celebrities not yet purchased. Only celebrities that are unpurchased when this
        /// object is built get a Purchased listener, which marks the table dirty so that the next
        /// draw rebuilds it.
        /// </summary>
        private class CelebrityDistribution : ObjectsDistributionCache<IHuman>
        {
            /// <summary>
            /// True at first so that the first TryHit fills the table.
            /// </summary>
            private bool _dirty = true;

            public CelebrityDistribution()
            {
                // Runs while the generator itself is being constructed, through the field
                // initializer, so the human pool must already be resolvable at that point.
                IHumanPoolController hController = Humans;
                for (int i = 0; i < hController.Humans.Count; i++)
                {
                    IHuman human = hController.Humans[i];
                    if (human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity
                        && !human.Purchased.Value)
                        human.Purchased.Changed += ResetDirty;
                }
            }

            protected override bool NeedUpdate => _dirty;

            private void ResetDirty()
            {
                _dirty = true;
            }

            protected override void FillTable(UniqueHitsDistributionTable<IHuman> table)
            {
                IReadonlyList<IHuman> humans = Humans.Humans;
                for (int i = 0; i < humans.Count; i++)
                {
                    IHuman human = humans[i];
                    if (human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity
                        && !human.Purchased.Value)
                        table.AddSlot(1f, human);
                }

                _dirty = false;
            }
        }

        /// <summary>
        /// Offers every item type of one category. The table is filled on the first draw and never
        /// rebuilt, so item types added to the inventory later are not offered by this instance.
        /// </summary>
        private class ItemsDistribution : ObjectsDistributionCache<ItemType>
        {
            private readonly ItemCategories _category;
            private bool _filled;

            public ItemsDistribution(ItemCategories category)
            {
                _category = category;
            }

            protected override bool NeedUpdate => !_filled;

            protected override void FillTable(UniqueHitsDistributionTable<ItemType> table)
            {
                IReadonlyList<ItemType> allItems = Inventory.ItemTypes.ItemTypes;
                for (int i = 0; i < allItems.Count; i++)
                    if (allItems[i].Category == _category)
                        table.AddSlot(1f, allItems[i]);

                _filled = true;
            }

            /// <summary>
            /// Draws only items whose rarity equals the card's rarity.
            /// </summary>
            public bool TryHit(out ItemType result, GameConstants.Rarity rarity)
            {
                return TryHit(out result, i => i.Rarity == rarity);
            }
        }

        private readonly StrainsDistribution Strains = new StrainsDistribution();
        private readonly CelebrityDistribution Celebrities = new CelebrityDistribution();
        /// <summary>
        /// Only these three categories exist here, and GenerateCardForBonus indexes this dictionary
        /// directly.
        /// </summary>
        private readonly Dictionary<ItemCategories, ItemsDistribution> Items = new Dictionary<ItemCategories, ItemsDistribution>
        {
            { ItemCategories.HandItem, new ItemsDistribution(ItemCategories.HandItem) },
            { ItemCategories.Outfit, new ItemsDistribution(ItemCategories.Outfit) },
            { ItemCategories.BuildingEquipment, new ItemsDistribution(ItemCategories.BuildingEquipment) }
        };

        #endregion


        private readonly DeadDropStaticData _staticData;
        /// <summary>
        /// Set when a bonus draw produces a soft currency card, which limits those draws to one per
        /// Generate call. The fallback path in Generate does not check this flag.
        /// </summary>
        private bool softCurrencyBlock;

        public DeadDropCardsGenerator(DeadDropStaticData staticData)
        {
            _staticData = staticData;
        }


        #region Properties

        /// <summary>
        /// Resolved on every access, so each read reflects the player's current level.
        /// </summary>
        private static int UserLevel => DependencyResolver<IExperienceController>.Resolve().CurrentLevel.Value;
        private static IInventoryController Inventory => DependencyResolver<IInventoryController>.Resolve();
        private static IHumanPoolController Humans => DependencyResolver<IHumanPoolController>.Resolve();

        #endregion

        /// <summary>
        /// Returns one card per entry in RarityDistributions. If there are no entries, the array is
        /// empty.
        /// </summary>
        public DeadDropCard[] Generate()
        {
            DeadDropCard[] cards = new DeadDropCard[_staticData.RarityDistributions.Count];

            // Update distribution tables
            softCurrencyBlock = false;
            // Hit tracking starts fresh for each Generate call and then carries across all the
            // cards drawn within that call.
            Strains.ResetHitsMap();
            Celebrities.ResetHitsMap();
            foreach (var itemsDistribution in Items.Values)
            {
                itemsDistribution.ResetHitsMap();
            }


            // Generate cards with theirs rarities
            for (int i = 0; i < _staticData.RarityDistributions.Count; i++)
            {
                // Each slot has its own rarity table, so the position in the static list decides
                // which odds a slot uses.
                DistributionTable<GameConstants.Rarity> distributionTable = _staticData.RarityDistributions[i];

                // Generate this "card"'s Rarity
                GameConstants.Rarity rarity = distributionTable.DataHit();


                // The dictionary indexer throws if the static data has no bonus table for the
                // drawn rarity.
                var cardsAvailableBonusTable = _staticData.BonusDistributions[rarity];
                // Reset for every card, so the bonus-type draws of one card do not restrict the
                // next card.
                cardsAvailableBonusTable.ResetHitsMap();

                DeadDropCard card = null;
                // Keeps drawing bonus types until one yields a card or the bonus table reports no
                // available slots. If StrainSeed finds no strain of this rarity, the error is
                // logged and the loop draws again.
                do
                {
                    // Get next available card bonus of the same rarity
                    DeadDropCardBonusType bonus = cardsAvailableBonusTable.DataHit();

                    // Generate card for this bonus
                    card = GenerateCardForBonus(rarity, bonus);

                    if (card == null)
                    {
                        UnityEngine.Debug.LogErrorFormat("Failed to generate card for BonusType = {0}, Rarity = {1}", bonus, rarity);
                    }

                } while (card == null && cardsAvailableBonusTable.HasAvailableSlots());

                // Generate soft currency card as fallback
                if (card == null)
                {
                    // The fallback ignores softCurrencyBlock and always yields a Common card, so
                    // its rarity can differ from the rarity drawn for the slot.
                    UnityEngine.Debug.LogErrorFormat("Generating DeadDrop SoftCurrency Card as fallback.");
                    card = GetSoftCurrencyCard();
                }
                // assert that generated card rarity is the same as expected
                else if (card.Rarity != rarity)
                {
                    // The mismatch is only logged, and the card is still kept.
                    UnityEngine.Debug.LogErrorFormat("DeadDrop Card has been generated with wrong rarity type, expected rarity = {0}, actual card = {1}", rarity, card);
                }


                //Assign generated card to cards array
                cards[i] = card;
            }


            //Sort to match desired drop - first opens common ones, then special and finally rare
            Array.Sort(cards, DeadDropCardsComparison);

            return cards;
        }

        /// <summary>
        /// Returns null when the matching source has nothing of this rarity, which lets Generate's
        /// loop try another draw. It throws for a Celebrity bonus on a non-Rare card and for any
        /// bonus type without a case, None included.
        /// </summary>
        private DeadDropCard GenerateCardForBonus(GameConstants.Rarity rarity, DeadDropCardBonusType bonusType)
        {
            switch (bonusType)
            {
                case DeadDropCardBonusType.CharacterItem:
                    if (Items[ItemCategories.HandItem].TryHit(out var handItem, rarity))
                        return GetItemCard(handItem);
                    break;

                case DeadDropCardBonusType.CharacterOutfit:
                    if (Items[ItemCategories.Outfit].TryHit(out var outfitItem, rarity))
                        return GetItemCard(outfitItem);
                    break;

                case DeadDropCardBonusType.BuildingEquipment:
                    if (Items[ItemCategories.BuildingEquipment].TryHit(out var buildingEquipment, rarity))
                        return GetItemCard(buildingEquipment);
                    break;

                case DeadDropCardBonusType.StrainSeed:
                    // The seed count comes from its own table, drawn separately from the strain.
                    if (Strains.TryHit(out var strain, rarity))
                        return GetStrainSeedsCard(strain, _staticData.NumberOfSeedsDistributions.DataHit());
                    break;

                case DeadDropCardBonusType.Celebrity:
                    // This throws rather than returning null, so a non-Rare bonus table that lists
                    // Celebrity aborts the whole Generate call.
                    if (rarity != GameConstants.Rarity.Rare)
                        throw new InvalidOperationException($"Cannot add Celebrity Card when Rarity != Rare");

                    // Celebrities are drawn with no rarity filter, because the cards are always
                    // Rare.
                    if (Celebrities.TryHit(out var human))
                        return GetCelebrityCard(human);
                    break;

                case DeadDropCardBonusType.SoftCurrency:
                    if (!softCurrencyBlock)
                    {
                        softCurrencyBlock = true;
                        return GetSoftCurrencyCard();
                    }
                    break;

                default:
                    throw new IndexOutOfRangeException(bonusType.ToString());
            }

            return null;
        }


        /// <summary>
        /// Item cards always carry a count of one.
        /// </summary>
        private DeadDropCard GetItemCard(ItemType handItem)
        {
            return new ItemDeadDropCard(handItem, 1);
        }

        private DeadDropCard GetStrainSeedsCard(PlantStrain plantStrain, int count)
        {
            return new SeedDeadDropCard(plantStrain, count);
        }

        private DeadDropCard GetCelebrityCard(IHuman celebrity)
        {
            return new CelebrityDeadDropCard(celebrity);
        }

        private DeadDropCard GetSoftCurrencyCard()
        {
            DeadDropStaticData.SoftCurrencyCoefficients coeffs = _staticData.CurrencyCoeffs;
            // With the default coefficients (K1 = 50, K2 = 10, K = 1.5) at level 4: priceN = 50 +
            // 200 / 10 = 70 and priceN1 = 105. A float drawn from 70 to 105 is truncated to an int
            // and then passed to PriceCeiling.CeilPrice.
            float priceN = coeffs.K1 + (coeffs.K1 * UserLevel) / coeffs.K2;
            float priceN1 = priceN * coeffs.K;
            int price = PriceCeiling.CeilPrice((int) UnityEngine.Random.Range(priceN, priceN1));
            return new SoftCurrencyDeadDropCard(price);
        }


        /// <summary>
        /// Orders cards by the numeric value of Rarity. Array.Sort is not stable, so cards of equal
        /// rarity may come out in any order.
        /// </summary>
        private int DeadDropCardsComparison(DeadDropCard l, DeadDropCard r)
        {
            return ((int) l.Rarity).CompareTo((int) r.Rarity);
        }


        /// <summary>
        /// True only for a table that is not null and still reports available slots.
        /// </summary>
        private bool CheckTable(DistributionTable table)
        {
            return table != null && table.HasAvailableSlots();
        }
    }
}
