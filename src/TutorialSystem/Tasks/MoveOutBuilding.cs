/*
 * Behaviour-tree node that switches to the outside view and stays Running until the camera's
 * outside tween callback fires, which unsubscribes it and sets Succeed. Nothing checks first
 * whether the view is already outside.
 */
using System;
using Behaviour;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameActions")]
	public class MoveOutBuilding : TreeNode
	{
		
		protected override void OnStart ()
		{
			SetState(NodeState.Running);
			Game.Controller.Camera.OnShowOutsideTweenCallback += GameController_Camera_OnShowOutsideCallback;
			Game.Controller.ShowOutsideView(null);
		}

		void GameController_Camera_OnShowOutsideCallback (BuildingPresenter bPresenter)
		{
			Game.Controller.Camera.OnShowOutsideTweenCallback -= GameController_Camera_OnShowOutsideCallback;
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}
	}
}
