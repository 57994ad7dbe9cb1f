/*
 * Behaviour-tree node that takes the current interior building and stores one object in Context,
 * chosen by Action: the building, its behaviour, its presenter or the presenter's behaviour. The
 * same object goes under both ContextValueKey and ContextIdKey, and the node succeeds right away.
 */
using System;
using Behaviour;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("Tutorial/Building")]
	public class SetCurrentBuildingToContext : TreeNode
	{
		public string ContextValueKey;
		public string ContextIdKey;
		public ActionTypes Action;
		
		protected override void OnStart ()
		{
			object value = null;
			var building = Game.Controller.City.CurrentInterrior.Value;
			if (Action == ActionTypes.Building)
			{
				value = building;
			}
			else if (Action == ActionTypes.Behaviour)
			{
				value = building.Behaviour;
			}
			else if (Action == ActionTypes.BuildingPresenter)
			{
				value = building.GetPresenter();
			}
			else if (Action == ActionTypes.BehaviourPresenter)
			{
				value = building.GetPresenter().Behaviour;
			}

			Context.Set(ContextValueKey, value);
			Context.Set(ContextIdKey, value);
			
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}

		/// <summary>
		/// Each member selects one of the objects stored by OnStart.
		/// </summary>
		public enum ActionTypes
		{
			Building,
			Behaviour,
			BuildingPresenter,
			BehaviourPresenter
		}

	}
}
