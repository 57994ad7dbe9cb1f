/*
 * Behaviour-tree node that picks a building and stores its Id in Context under ContextKey. A
 * non-empty BuildingKey wins; next comes the current interior when CurrentInterior is set.
 * Otherwise it takes the first city building whose bought flag equals IsBought and whose type
 * equals Type. Finding no building gives Failed.
 */
using System;
using System.Linq;
using Behaviour;
using CoreEditor;
using UnityEngine;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameActions")]
	public class FindBuildingTask : TreeNode
	{
		public string BuildingKey;
		public GameConstants.BuildingConstants.BuildingType Type;
		public bool IsBought;
		public bool CurrentInterior;
		public string ContextKey;
		
		protected override void OnStart ()
		{
			IBuildingController building = null;

			if (!string.IsNullOrEmpty(BuildingKey))
			{
				building = Game.Controller.City.GetBuilding(BuildingKey);
			}
			else if (CurrentInterior) {
				building = Game.Controller.City.CurrentInterrior.Value;
			} else
			{
				building = Game.Controller.City.Buildings.FirstOrDefault(b => b.IsBought.Value == IsBought && b.Type.Type == Type);
			}

			if (building == null)
			{
				SetState(NodeState.Failed);
				return;
			}

			Context.Set(ContextKey, building.Id);
			
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}
	}
}
