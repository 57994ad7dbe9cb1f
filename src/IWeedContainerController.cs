/*
 * A weed container with cell counts for capacity, loaded, reserved and free cells, plus full,
 * empty and delivery flags, its strain, its selection and reservation state, its position and a
 * timer. Harvest is added, deleted or reserved by cells. Delivery can be requested, paused,
 * resumed or finished at once, and the container can request its own removal. Changed passes the
 * container that changed.
 */
using System;
using PlantsModels;

public interface IWeedContainerController
{
    event Action<IWeedContainerController> Changed;

    string Id { get; }

    int Capacity { get; }

    int LoadedCells { get; }

    int ReservedCells { get; }

    int FreeCells { get; }

    bool IsFull { get; }

    bool IsEmpty { get; }

    bool CanDeliver { get; }

    bool IsDelivering { get; }

    bool IsShowDeliverButton { get; }

    WeedContainerDeliveryTypes DeliveryType { get; }

    WeedContainerBuildingTypes BuildingType { get; }

    IReadOnlyProperty<PlantStrain> PlantStrain { get; }

    IReadOnlyProperty<bool> Reserved { get; }

    IReadOnlyProperty<bool> IsSelected { get; }

    Vector3Property Position { get; }

    ITimerToken Timer { get; }

    Harvest AsHarvest();

    void AddHarvest(Harvest harvest, int forceAmount = 0);

    void DeleteHarvest(Harvest harvest);

    void ReserveCells(Harvest harvest, int amount);

    void Select(bool value);

    void RequestDelivery();

    void PauseDelivering();

    void ResumeDelivering();

    void DeliverInstantly();

    void RequestRemoving();
}
