/*
 * Initialised from the user's planting state together with the plants static data. Seeds are
 * exposed as an observable collection and looked up by strain or strain name. BuySeed and AddSeed
 * both return a PlantSeed, and the RemoveSeed overloads report success as a bool. It also gives
 * growth and watering periods per growth state and an average profit per strain.
 */
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel.Extensions;
using GameConstants;
using PlantsModels;

/// <summary>
/// The user's seeds and the strain catalogue.
/// </summary>
public interface IPlantingController : IController<UserPlantingState, PlantsStaticData>
{
    IObservableReadonlyCollection<PlantSeed> Seeds { get; }
    IReadonlyList<PlantStrain> Strains { get; }
    Dictionary<Plant.GrowthStates, float> PlantGrowPeriods { get; }
    Dictionary<Plant.GrowthStates, float> PlantWateringPeriods { get; }

    PlantStrain GetStrain(string strainName);
    PlantSeed GetSeed(string strainName);
    PlantSeed GetSeed(PlantStrain strain);
    PlantSeed BuySeed(PlantStrain strain, int count);
    PlantSeed AddSeed(PlantStrain strain, int count);
    /// <summary>
    /// Only the strain overload defaults count to 1; the name overload requires it.
    /// </summary>
    bool RemoveSeed(PlantStrain strain, int count = 1);
    bool RemoveSeed(string strainName, int count);
    int GetAverageProfitForStrain(PlantStrain strain);
}
