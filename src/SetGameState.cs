/*
 * Succeeds as soon as it starts and does nothing else; Tick returns that state.
 */
using System;
using Behaviour;

[Serializable]
[CoreEditor.Category("GameState")]
public class SetGameState : TreeNode
{
	public SetGameState()
	{
	}
	
	protected override void OnStart()
	{
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float dt)
	{
		return State;
	}
}
