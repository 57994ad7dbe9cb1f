/*
 * Freezes manual trading at the first cashbox of a sell-house building by setting the manual
 * trading progress and then pausing that cashbox's trade controller. An empty BuildingId fails the
 * node; otherwise the node succeeds within OnStart.
 */
using System.Linq;

[System.Serializable]
[CoreEditor.Category("GameActions/Trading")]
public class PauseTradingManualWindowState : Behaviour.TreeNode
{
    public string BuildingId;

    [System.NonSerialized]
    private IBuildingController _buildingController;

    [System.NonSerialized]
    private SellHouseBehaviourController _behaviour;

    [System.NonSerialized]
    private TradeController _tradeController;

    protected override void OnStart()
    {
        if (string.IsNullOrEmpty(BuildingId))
        {
            SetState(Behaviour.NodeState.Failed);
            return;
        }

        _buildingController = Game.Controller.City.GetBuilding(BuildingId);
        // Only the first cashbox's trade controller is touched, and the building's behaviour must
        // be a SellHouseBehaviourController.
        _tradeController = (_buildingController.Behaviour as SellHouseBehaviourController).Cashboxes.First().Trading;

        ManualTradingBehaviour manualBehaviour = _tradeController.CurrentBehaviour as ManualTradingBehaviour;
        manualBehaviour.SetProgres(1f);
        _tradeController.Pause();

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
