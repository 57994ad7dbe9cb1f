/*
 * Camera node that resolves HumanTargetKey, reads a human presenter from Context under the result
 * and asks the camera to center on its controller. It stays Running until the camera's
 * human-center callback arrives, then unsubscribes and succeeds. Before Running is set, the state
 * is Failed.
 */
using System;
using Behaviour;
using Core.Data;
using CoreEditor;

namespace TutorialSystem.Tasks
{
	[Serializable]
	[Category("GameCamera")]
	public class CenterCameraOnHuman : TreeNode
	{
		public string HumanTargetKey;
		
		protected override void OnStart ()
		{
			SetState(NodeState.Failed);
			HumanTargetKey = Context.EvaluateKey (HumanTargetKey);
			var human = Context.Evaluate<HumanPresenter>(HumanTargetKey);
			Game.Controller.Camera.OnCenterOnHumanCallback += GameController_Camera_OnCenterOnHumanCallback;
			Game.Controller.Camera.CenterOnHuman(human.Controller);
			SetState(NodeState.Running);
		}
		
		public override NodeState Tick (float dt)
		{
			return State;
		}

		void GameController_Camera_OnCenterOnHumanCallback (HumanPresenter human)
		{
			Game.Controller.Camera.OnCenterOnHumanCallback -= GameController_Camera_OnCenterOnHumanCallback;
			SetState(NodeState.Succeed);
		}

	}
}
