/*
 * Sets the game controller's IsInteractive value to IsInteractable, passing false as the second
 * argument, and succeeds at once; IsInteractable defaults to true.
 */
using System;
using Behaviour;
using Core.Data;

[Serializable]
public class SetGameInputInteractable : TreeNode
{
	#region Public properties

	public bool IsInteractable = true;
	
	#endregion
	
	public SetGameInputInteractable()
	{
	}
	
	#region Overrides

	protected override void OnStart()
	{
		Game.Controller.IsInteractive.Set(IsInteractable, false);
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}

	#endregion
}
