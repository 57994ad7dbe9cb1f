/*
 * Hides the tutorial pointer of the configured PointerType, chosen through
 * PointerControllerTutorial.Current, and succeeds in the same call.
 */
using System;
using Behaviour;

[Serializable]
[CoreEditor.Category("Hints")]
public class HidePointer : TreeNode
{
	#region Public properties
	public PointerType Type;
	#endregion
	
	public HidePointer()
	{
	}
	
	protected override void OnStart()
	{
		var pointerController = PointerControllerTutorial.Current(Type);
		pointerController.HidePointer();
		
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float dt)
	{
		return State;
	}
}
