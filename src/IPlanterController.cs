/*
 * One planter: its current plant, writable HasPlant and Autoplanting flags, its buffs and whether
 * a seed must be dropped. Its methods set the strain, plant, check for and perform a harvest,
 * start and end watering, and remove the plant. PlanterEvent passes the planter itself with each
 * event.
 */
using System;
using PlantsModels;

public interface IPlanterController : ISelectable<IPlanterController>, IPositionable, IHasIdentifier
{
    IPlant CurrentPlant { get; }
    Property<bool> HasPlant { get; }
    Property<bool> Autoplanting { get; }
    IReadOnlyBuffs Buffs { get; }
    bool IsNeedDropSeed { get; set; }

    event Action<IPlanterController, PlanterEvent> PlanterEvent;

    void SetCurrentStrain(PlantStrain strain);
    void Plant();
    bool CanHarvest();
    void Harvest();
    void WateringStart();
    void WateringEnd(IPlant plant);
    void RemoveCurrentPlant();
}
