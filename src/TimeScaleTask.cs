/*
 * Behaviour-tree task that sets Unity's global Time.timeScale to TimeScale on start and succeeds
 * at once; 0 freezes scaled time.
 */
using UnityEngine;

[System.Serializable]
[CoreEditor.Category("GameActions")]
public class TimeScaleTask : Behaviour.TreeNode {

	public float TimeScale;

	public TimeScaleTask () {
	}

	protected override void OnStart () {
		Time.timeScale = TimeScale;

		SetState(Behaviour.NodeState.Succeed);
	}

	public override Behaviour.NodeState Tick(float deltaTime) {

		return State;
	}

}
