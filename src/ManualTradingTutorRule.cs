/*
 * Tutorial rule for a sell-house building: it passes when the building's look is Outside and the
 * first goods in its holder number at least RequiredStrainCapacity, for example 7 against 5. On
 * each passing Update it stores a DemandContext with those goods' strain and the required capacity
 * under DemandContextKey.
 */
using System.Linq;

public class ManualTradingTutorRule : BaseTutorialRule
{
	IBuildingController _building;
	SellHouseBehaviourController _behaviour;

	public string BuildingKey;
	public string RequiredStrainName;
	public int RequiredStrainCapacity;
	public string DemandContextKey;

	protected override void OnStart()
	{
		_building = Game.Controller.City.GetBuilding(BuildingKey);
		_behaviour = _building.Behaviour as SellHouseBehaviourController;
	}

	public override bool Update()
	{
		// An empty RequiredStrainName keeps the rule from ever passing.
		if (string.IsNullOrEmpty(RequiredStrainName))
		{
			return false;
		}

		var isRightBuilding = _building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Outside;
		if (!isRightBuilding)
		{
			return false;
		}

		var firstGoods = _behaviour.GoodsHolder.GetGoods().FirstOrDefault();
		if (firstGoods == null)
		{
			return false;
		}

		var strainCapacityOk = firstGoods.Count >= RequiredStrainCapacity;

		var result = isRightBuilding && strainCapacityOk;
		if (result)
		{
			Context.Set(DemandContextKey, new DemandContext(firstGoods.PlantStrain, RequiredStrainCapacity));
		}

		return result;
	}

	protected override void OnStop()
	{
		_building = null;
		_behaviour = null;
	}
}
