/// <summary>
/// Waits until any weed container in a grow-house building becomes deliverable. OnStart subscribes
/// to every container's change event and keeps the node running. The first change whose container
/// can deliver unsubscribes all containers and succeeds.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions")]
public class WaitForBoxToDelivery : Behaviour.TreeNode
{
    public string BuildingKey;

    [System.NonSerialized]
    private IBuildingController _building;

    [System.NonSerialized]
    private GrowHouseBehaviourController _behaviour;

    protected override void OnStart()
    {
        _building = Game.Controller.City.GetBuilding(BuildingKey);
        _behaviour = _building.Behaviour as GrowHouseBehaviourController;

        // A container that is already deliverable at start does not end the wait until it raises
        // Changed.
        foreach (var container in _behaviour.Containers)
        {
            container.Changed += OnContainerChanged;
        }

        SetState(Behaviour.NodeState.Running);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }

    private void OnContainerChanged(IWeedContainerController changedContainer)
    {
        if (changedContainer.CanDeliver)
        {
            foreach (var container in _behaviour.Containers)
            {
                container.Changed -= OnContainerChanged;
            }

            SetState(Behaviour.NodeState.Succeed);
        }
    }
}
