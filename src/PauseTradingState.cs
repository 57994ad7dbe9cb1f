/*
 * Switches a sell-house building to idle trading and then pauses its first cashbox. The node fails
 * only when BuildingId is empty and otherwise succeeds inside OnStart.
 */
using System.Linq;

[System.Serializable]
[CoreEditor.Category("GameActions/Trading")]
public class PauseTradingState : Behaviour.TreeNode
{
    public string BuildingId;

    [System.NonSerialized]
    private IBuildingController _buildingController;

    [System.NonSerialized]
    private SellHouseBehaviourController _behaviour;

    [System.NonSerialized]
    private CashboxController _cashbox;

    protected override void OnStart()
    {
        if (string.IsNullOrEmpty(BuildingId))
        {
            SetState(Behaviour.NodeState.Failed);
            return;
        }

        _buildingController = Game.Controller.City.GetBuilding(BuildingId);
        SellHouseBehaviourController _sellBehavior = _buildingController.Behaviour as SellHouseBehaviourController;
        _cashbox = _sellBehavior.Cashboxes.First();

        // Idle trading starts before the cashbox is paused, so the pause applies to the cashbox
        // after the switch.
        _sellBehavior.StartIdleTrading();

        _cashbox.Pause();

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
