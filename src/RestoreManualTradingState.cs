/*
 * Ends a manual trading round at a sell-house building and cleans up after it. The first cashbox's
 * trade is stopped with a failure result, a human held in the context is taken out of that
 * cashbox's queue, and the manual trading window is hidden. An empty BuildingId fails the node;
 * otherwise it succeeds within OnStart.
 */
using System.Linq;
using GameRolesBehaviourSystem;

[System.Serializable]
[CoreEditor.Category("GameActions/Trading")]
public class RestoreManualTradingState : Behaviour.TreeNode
{
    public string BuildingId;
    public string InstantiatedHumanKey;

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
        BuildingPresenter presenter = _buildingController.GetPresenter();

        _behaviour = _buildingController.Behaviour as SellHouseBehaviourController;
        _tradeController = _behaviour.Cashboxes.First().Trading;

        _tradeController.StopTrading(TradeResults.Fail, false);

        // The human is looked up in the context by InstantiatedHumanKey, and a null result skips
        // the queue cleanup.
        var human = Context.Evaluate<HumanPresenter>(InstantiatedHumanKey);
        if (human != null)
        {
            var gameZone = presenter.GetComponentInChildren<SellHouseGameZone>(true);
            HumanQueueController hC = gameZone.BehaviourPresenter.Cashboxes[0].QueueComponent.Controller;
            // Removal is attempted only when the queue reports that it holds this human's
            // controller.
            if (hC.Contains(human.Controller))
            {
                hC.TryRemoveFromQueue(human.Controller);
            }
        }

        var manual = _tradeController.CurrentBehaviour as ManualTradingBehaviour;
        if (manual != null)
        {
            manual.HideWindow();
        }

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
