/*
 * Camera node that sets the camera zoom to Value and succeeds in the same start.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
[Category("GameCamera")]
public class ZoomOutMainCamera : TreeNode
{
	public float Value;
	
	protected override void OnStart ()
	{
		Game.Controller.Camera.SetZoom(Value);
		SetState(NodeState.Succeed);
	}
	
	public override NodeState Tick (float dt)
	{
		return State;
	}
}
