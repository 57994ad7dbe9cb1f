using System;
using GameConstants;

namespace PlantsModels
{
    public interface IPlantGrowController : IPausable, IStateOwner<PlantState>
    {
        IReadOnlyProperty<Plant.GrowthStates> State { get; }
        IReadOnlyProperty<float> GrowStateProgress { get; }
        IReadOnlyProperty<float> GrowProgress { get; }
        IReadOnlyProperty<bool> GrowCompleted { get; }
        IReadOnlyProperty<TimeSpan> RemainingTime { get; }

        /// <summary>
        /// A new subscriber is called at once with the current timer.
        /// </summary>
        event Action<SystemDateTimer> TargetTimeChanged;
    }
}
