/*
 * Behaviour state for a selling building, holding weed containers and cashboxes, with a controller
 * built by CreateController.
 */
using System.Collections.Generic;

/// <summary>
/// Состояние поведения для здания-магазина
/// </summary>
public class SellBehaviourState : BuildingBehaviourState
{
    public List<WeedContainerState> WeedContainers;


    /// <summary>
    /// Initialized inline, so the cashbox list is never null on a new instance, unlike
    /// WeedContainers.
    /// </summary>
    public List<CashboxState> Cashboxes = new List<CashboxState>();

    public override IBuildingBehaviourController CreateController(IBuildingController building)
    {
        var result = new SellHouseBehaviourController();
        result.Init(this, building);
        return result;
    }
}
