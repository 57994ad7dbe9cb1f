/*
 * A condition node that decides whether the target human enters a shop building. OnInit takes the
 * building presenter from the tree context by key and the delivery controller from the dependency
 * resolver. Tick passes both, with the target, to ShouldHumanEnterShop. The decision currently
 * depends only on whether the human's demand has a strain.
 */
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour/Trading")]
public class ShouldEnterSellBuildingTask: HumanTask
{
	[System.NonSerialized]
	BuildingPresenter _buildingPresenter;
    ICityDeliveryController _delivery;
	/// <summary>
	/// These are the possible outcomes of the entry check. Tick maps Enter to Succeed and maps
	/// every other value to Failed.
	/// </summary>
	public enum HumanEnterShopResult
	{
		Enter = 0,
        DemandNull,
        HighSuspicion,
		NoAvailableQueuePoint,
        NoAvailableGoods
	}

	public string buildingPresenterKey = "BuildingPresenter";
	protected override void OnInit ()
	{
		base.OnInit ();
		_buildingPresenter = Context.Evaluate<BuildingPresenter> (buildingPresenterKey);
        _delivery = DependecyInjection.DependencyResolver<ICityDeliveryController>.Resolve();
	}

    const int kMaxStatsValue = 10;

	public override Behaviour.NodeState Tick (float deltaTime)
	{
		// If the presenter key resolved nothing, or there is no target, the node fails before any
		// demand check.
		if (_buildingPresenter == null || _target == null) {
			return SetState(Behaviour.NodeState.Failed);
		}

        var result = ShouldHumanEnterShop(_target, _buildingPresenter, _delivery);
        if (result == ShouldEnterSellBuildingTask.HumanEnterShopResult.Enter)
        {
            return SetState(Behaviour.NodeState.Succeed);
        }
        else
        {
            return SetState(Behaviour.NodeState.Failed);
        }
    }

    static HumanEnterShopResult ShouldHumanEnterShop (HumanPresenter human, BuildingPresenter building, ICityDeliveryController delivery)
    {
        // A human with no demand strain gets DemandNull and so fails. Any human with a strain gets
        // Enter.
        if (human.Controller.Demand.Strain == null)
        {
            return HumanEnterShopResult.DemandNull;
        }
        return HumanEnterShopResult.Enter;
    }
}
