/*
 * Behaviour-tree task that pauses the user's employee recon when IsActive is false and resumes it
 * otherwise; it succeeds in OnStart, so Tick only returns that state.
 */
using UnityEngine;

[System.Serializable]
[CoreEditor.Category("GameState")]
public class SetReconPauseStateTask : Behaviour.TreeNode {
	public bool IsActive;

	public SetReconPauseStateTask () {
	}

	protected override void OnStart () {
		EmployeesController employeesController = Game.Controller.User.Employees as EmployeesController;

		if(!IsActive) {
			employeesController.PauseRecon();
		} else {
			employeesController.ResumeRecon();
		}

		SetState(Behaviour.NodeState.Succeed);
	}

	public override Behaviour.NodeState Tick(float deltaTime) {
		return State;
	}

}
