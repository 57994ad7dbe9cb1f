/*
 * Behaviour-tree node that, when a grow house has no box for delivery, fills the free cells of one
 * container with a harvest of the strain it already holds. It picks the container with the most
 * loaded cells, with ties going to the earlier one, so loads of 3, 5 and 5 pick index 1. Any other
 * building is left unchanged, and the node succeeds.
 */
using System;
using Behaviour;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameActions")]
	public class GuaranteeFullContainerTask : TreeNode
	{
		public string BuildingKey;
		public string StrainName;
		
		protected override void OnStart ()
		{
			var building = Game.Controller.City.GetBuilding (BuildingKey);
			if (building.Behaviour is GrowHouseBehaviourController) {
				var growhouse = building.Behaviour as GrowHouseBehaviourController;
				if (!growhouse.HasBoxForDelivery()) {
					var containers = growhouse.Containers;
					var weedContainerController = growhouse.Containers[0];
					for (int i = 1; i < containers.Count; i++) {
						if (containers[i].LoadedCells > weedContainerController.LoadedCells) {
							weedContainerController = containers[i];
						}
					}
					var harvest = new Harvest (weedContainerController.AsHarvest().PlantStrain, weedContainerController.FreeCells);
					weedContainerController.ReserveCells(harvest, harvest.Amount);
					weedContainerController.AddHarvest(harvest, 0);
				}
			}
			
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}
	}
}
