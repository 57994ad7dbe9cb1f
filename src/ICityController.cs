/*
 * A read-only view of the city: all buildings and the bought ones, the interior currently open and
 * the city's look. It also exposes the crossroad, pathfinding, spawn/destroy and delivery systems,
 * and the default grow house and sell house. Buildings can be looked up by id or as the one
 * currently entered, and it finds the least loaded hospital and jail.
 */
using System.Collections.Generic.Extensions;

public interface ICityController
{
    IReadonlyList<IBuildingController> Buildings { get; }

    IReadonlyList<IBuildingController> BoughtBuildings { get; }

    IReadOnlyProperty<IBuildingController> CurrentInterrior { get; }

    IReadOnlyProperty<LocationStates> Look { get; }

    CitizenCrossRoadSystem CrossRoadSystem { get; }

    PathfindingSystem.CityPathfindingSystem CityPathfindingSystem { get; }

    SpawnDestroyCityController SpawnDestroyController { get; }

    ICityDeliveryController DeliveryController { get; }

    ISellHouseBehaviour DefaultSellhouse { get; }

    IGrowHouseBehaviour DefaultGrowhouse { get; }

    IBuildingController GetBuilding(string id);

    IBuildingController GetBuildingInInside();

    HospitalBehaviourController FindLessLoadedHospital();

    PoliceBehaviourController FindLessLoadedJail();
}
