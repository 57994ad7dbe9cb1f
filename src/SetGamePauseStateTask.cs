/*
 * Behaviour-tree task that pauses the game when IsActive is false and starts it otherwise, then
 * succeeds at once, so Tick only reports that state.
 */
using UnityEngine;

[System.Serializable]
[CoreEditor.Category("GameState")]
public class SetGamePauseStateTask : Behaviour.TreeNode {
	public bool IsActive;

	public SetGamePauseStateTask () {
	}

	protected override void OnStart () {
		if(!IsActive) {
			Game.Pause();
		} else {
			Game.Start();
		}

		SetState(Behaviour.NodeState.Succeed);
	}

	public override Behaviour.NodeState Tick(float deltaTime) {
		return State;
	}

}
