/*
 * Camera node that resolves BuildingTargetKey through Context, finds that building's presenter and
 * asks the camera to center on it. It stays Running until the camera's center callback arrives,
 * which unsubscribes and sets Succeed. The callback's presenter is not compared with the target.
 */
using System;
using Behaviour;
using Core.Data;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameCamera")]
	public class CenterCameraOnBuilding : TreeNode
	{
		public string BuildingTargetKey;
		
		protected override void OnStart ()
		{
			SetState(NodeState.Failed);
			BuildingTargetKey = Context.EvaluateKey (BuildingTargetKey);
			var building = MonoSingleton<ViewController>.Instance.CityPresenter.GetBuildingForID(BuildingTargetKey);
			Game.Controller.Camera.OnCenterOnBuildingCallback += GameController_Camera_OnCenterOnBuildingCallback;
			Game.Controller.Camera.CenterOnBuilding(building);
			SetState(NodeState.Running);
		}

		void GameController_Camera_OnCenterOnBuildingCallback (BuildingPresenter obj)
		{
			Game.Controller.Camera.OnCenterOnBuildingCallback -= GameController_Camera_OnCenterOnBuildingCallback; 
			SetState(NodeState.Succeed);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}
	}
}
