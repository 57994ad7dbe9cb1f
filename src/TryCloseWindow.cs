/*
 * Behaviour-tree node that hides the pooled window of the chosen type if it exists and is active,
 * and succeeds whether or not anything was closed.
 */
using System;
using System.Runtime.CompilerServices;
using Behaviour;
using UnityEngine;

[Serializable]
public class TryCloseWindow : TreeNode
{
	public WindowType Type;

	protected override void OnStart()
	{
		SetState(NodeState.Running);
		var controllerByType = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(Type);
		// A missing or already inactive window is not treated as failure; the node still ends in
		// Succeed.
		if (controllerByType != null && controllerByType.IsActive())
		{
			MonoSingleton<WindowsPool>.Instance.HideWindow(controllerByType);
		}
		SetState(NodeState.Succeed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
