/// <summary>
/// Receives a planter's harvest attempts, returning whether each succeeded, and its plant-adding
/// notices.
/// </summary>
public interface IPlanterOwner
{
    bool TryHarvest(IPlanterController sender);

    void OnNewPlantAdding(IPlanterController sender);
}
