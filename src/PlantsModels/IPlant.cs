/*
 * Plant model: strain, buffs, grow controller and watering properties are read-only, while
 * harvesting, watering and setting the successful count are operations. It is disposable, pausable
 * and owns a saved state.
 */
using System;

namespace PlantsModels
{
    public interface IPlant : IDisposable, IPausable, IStateOwner<PlantState>
    {
        PlantStrain Strain { get; }
        IReadOnlyBuffs Buffs { get; }
        IPlantGrowController GrowController { get; }
        IReadOnlyProperty<bool> WateringPeriodActive { get; }
        IReadOnlyProperty<int> WateringsCount { get; }
        bool CanHarvest { get; }

        int Harvest(int amount);
        bool DoWatering();
        void SetSuccessful(int count);
    }
}
