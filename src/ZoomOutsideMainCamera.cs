/*
 * Camera node that requests the outside view and succeeds without waiting for the camera tween.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
[Category("GameCamera")]
public class ZoomOutsideMainCamera : TreeNode
{
	protected override void OnStart ()
	{
		Game.Controller.ShowOutsideView(null);
		SetState(NodeState.Succeed);
	}
	
	public override NodeState Tick (float dt)
	{
		return State;
	}
}
