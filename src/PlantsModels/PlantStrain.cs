/*
 * Wraps a PlantStrainType and exposes its data as a purchasable, lockable strain. On top of the
 * type it tracks whether the strain is locked at a given player level and sums the counts of any
 * registered containers into TotalCount. It also caches the total watering bonus and prices
 * products by demand quantity.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameConstants;
using PurchaseSystem;

namespace PlantsModels
{
    public class PlantStrain : ILockableObject, IPurchasable, IPricePurchasable, ILockableObject<int>
    {
        readonly PlantStrainType _type;
        readonly BoolProperty _isLocked = new BoolProperty();
        /// <summary>
        /// int.MinValue marks the bonus as not yet computed.
        /// </summary>
        private int _successfulBonus = int.MinValue;
        private readonly IntProperty _totalCount = new IntProperty();
        /// <summary>
        /// Count properties whose current values add up to TotalCount.
        /// </summary>
        private readonly List<IReadOnlyProperty<int>> _externalContainers = new List<IReadOnlyProperty<int>>();

        /// <summary>
        /// Indexed by demand quantity minus one; a larger demand gets a smaller markup.
        /// </summary>
        private static readonly float[] ProfitCoeffs = {4f, 2f, 1f, 0.5f, 0.25f}; 
        
        public PlantStrain()
        {
        }

        private PlantStrain(PlantStrainType type, int points)
        {
            _type = type;
            Points = points;
        }

        /// <summary>
        /// Explicit interface members: the product id is the strain name, and the purchase price is
        /// the seed price.
        /// </summary>
        string IPurchasable.ProductId
        {
            get { return StrainName; }
        }

        float IPricePurchasable.Price
        {
            get { return SeedPrice; }
        }

        public  string StrainName { get { return _type.StrainName; } }
        public string SubTitle { get { return _type.SubTitle; } }
        public Rarity Rarity { get { return _type.Rarity; } }
        public int Strength { get { return _type.Strength; } }
        public int GrowTime { get { return _type.GrowTime; } }
        public int Successful { get { return _type.Successful; } }
        public CureEffects Effect { get { return _type.Effect; } }
        public int SeedPrice { get { return _type.SeedPrice; } }
        public float ProductBasePrice { get { return _type.ProductBasePrice; } }
        public int SuccessfulBonus { get { return CalculateSuccessfulBonus(); } }
        public int UnlockLevel { get { return _type.UnlockLevel; } }
        public int Points { get; private set; }
        public IReadOnlyProperty<bool> IsLocked { get { return _isLocked; } }
        public int PatternId {get { return _type.PatternId; }}
        public int PrimaryColorId {get { return _type.PrimaryColorId; }}
        public int SecondaryColorId {get { return _type.SecondaryColorId; }}
        public int BudId {get { return _type.BudId; }}
        public int JarFillMainColorId {get { return _type.JarFillMainColorId; }}
        public int JarFillTopColor1Id {get { return _type.JarFillTopColor1Id; }}
        public int JarFillTopColor2Id {get { return _type.JarFillTopColor2Id; }}
        public int JarFillTopColor3Id {get { return _type.JarFillTopColor3Id; }}
        public IReadOnlyProperty<int> TotalCount { get { return _totalCount; } }


        public static PlantStrain Create(PlantStrainType type, int points)
        {
            return new PlantStrain(type, points);
        }

        /// <summary>
        /// Ignores a container that is already registered. Otherwise it listens for the container's
        /// changes and recomputes the total at once, so its current value counts immediately.
        /// </summary>
        public void RegisterContainer(IReadOnlyProperty<int> countProperty)
        {
            if (_externalContainers.Contains(countProperty))
            {
                return;
            }
            countProperty.Changed += OnCountChangedInContainer;
            _externalContainers.Add(countProperty);
            OnCountChangedInContainer();
        }

        /// <summary>
        /// Does nothing for an unknown container; otherwise stops listening and recomputes the
        /// total without it.
        /// </summary>
        public void UnregisterContainer(IReadOnlyProperty<int> countProperty)
        {
            if (!_externalContainers.Remove(countProperty))
            {
                return;
            }
            countProperty.Changed -= OnCountChangedInContainer;
            OnCountChangedInContainer();
        }

        /// <summary>
        /// Sets the lock from the level on every call, so it can relock as well as unlock. Example
        /// with UnlockLevel 5: level 4 locks the strain, and level 5 or higher unlocks it.
        /// </summary>
        public void TryUnlock(int level)
        {
            _isLocked.Set((level < UnlockLevel), false);
        }
        
        public override string ToString()
        {
            // Placeholders pick arguments by index, and StrainName is argument 5 even though it
            // prints first. Adding a field needs a placeholder and an argument at matching
            // positions.
            return string.Format("[PlantStrain: StrainName={5}, Strength={0}, GrowTime={1}, Succesful={2}, Cure={3}, Price={4}, Rarity={6}, UnlockLevel={7},ProductBasePrice={8}, SuccessfulBonus={9}, Rarity={10}, Points={11},IsLocked={12}, PatternId={13}, PrimaryColorId={14}, SecondaryColorId={15},BudId={16}, JarFillMainColorId={17}, JarFillTopColor1Id={18}, JarFillTopColor2Id={19}JarFillTopColor3Id={20}, TotalCount={21}]", Strength.ToString(),  GrowTime.ToString(), Successful.ToString(),  Effect.ToString(), SeedPrice.ToString(),  StrainName.ToString(), Rarity.ToString(),  UnlockLevel, ProductBasePrice.ToString(), SuccessfulBonus.ToString(), Rarity.ToString(), Points.ToString(), IsLocked.ToString(), PatternId.ToString(), PrimaryColorId.ToString(), SecondaryColorId.ToString(), BudId.ToString(), JarFillMainColorId.ToString(), JarFillTopColor1Id.ToString(), JarFillTopColor2Id.ToString(), JarFillTopColor3Id.ToString(), TotalCount.ToString());
        }
        
        /// <summary>
        /// Sums every per-state watering bonus on the first call and keeps that sum for all later
        /// calls.
        /// </summary>
        int CalculateSuccessfulBonus()
        {
            if (_successfulBonus != int.MinValue)
            {
                return _successfulBonus;
            }
            _successfulBonus = 0;
            foreach (var pair in Watering.WateringSuccesfullBonus)
            {
                _successfulBonus += pair.Value;
            }
            return _successfulBonus;
        }

        /// <summary>
        /// Accepts a demand of 1 to 5 only. The base price is marked up by the demand's coefficient
        /// times a fixed 0.2, rounded to an int, and then multiplied by the quantity. Example with
        /// a base price of 20: demand 2 gives round(20 × 1.4) × 2 = 56, and demand 5 gives round(20
        /// × 1.05) × 5 = 105.
        /// </summary>
        public int GetPriceForDemand(int demandQuantity)
        {
            if (demandQuantity < 1 || demandQuantity > 5)
            {
                throw new ArgumentException("Demand quantity should be in 1..5 incl.", "demandQuantity");
            }
            var randomNoise = 0.2f;
            var price = Mathf.RoundToInt(ProductBasePrice*(1 + ProfitCoeffs[demandQuantity - 1] * randomNoise)) * demandQuantity;
            
            return price;
        }

        /// <summary>
        /// Re-sums every registered container on each notification instead of applying a delta, so
        /// the total matches their current values. With no containers registered, it is 0.
        /// </summary>
        void OnCountChangedInContainer()
        {
            var totalCount = 0;
            for (int i = 0; i < _externalContainers.Count; i++)
            {
                totalCount += _externalContainers[i].Value;
            }
            _totalCount.Set(totalCount, false);
        }
    }
}
