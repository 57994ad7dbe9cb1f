/*
 * Behaviour-tree node that shows the inside view of the building under BuildingTargetKey. If the
 * city look is already Interrior, it succeeds at once, whichever building is shown. Otherwise it
 * subscribes to the camera's inside tween callback, starts the view change and stays Running until
 * that callback unsubscribes and succeeds.
 */
using System;
using Behaviour;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameActions")]
	public class MoveInBuilding : TreeNode
	{
		public string BuildingTargetKey;
		
		protected override void OnStart ()
		{
			SetState(NodeState.Failed);
			if (Game.Controller.City.Look.Value == LocationStates.Interrior)
			{
				SetState(NodeState.Succeed);
				return;
			}
			var bController = Game.Controller.City.GetBuilding(BuildingTargetKey);
			Game.Controller.Camera.OnShowInsideTweenCallback += GameController_Camera_OnShowInsideCallback;
			Game.Controller.ShowInsideView(bController);
			SetState(NodeState.Running);
		}

		void GameController_Camera_OnShowInsideCallback (BuildingPresenter bPresenter)
		{
			Game.Controller.Camera.OnShowInsideTweenCallback -= GameController_Camera_OnShowInsideCallback;
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}
	}
}
