/*
 * Hides the blackout held by BlackoutController.Current and succeeds in the same call; Tick just
 * returns that state.
 */
using System;
using Behaviour;

/// <summary>
/// Скрывает затемнение
/// </summary>
[Serializable]
[CoreEditor.Category("Hints")]
public class HideBlackout : TreeNode
{
	public HideBlackout()
	{
	}
	
	protected override void OnStart()
	{
		BlackoutController blackoutController = BlackoutController.Current;
		blackoutController.HideBlackout();
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float dt)
	{
		return State;
	}
}
