/*
 * Behaviour-tree node that follows the window pool's current window and ignores null values. When
 * a window of WindowType becomes current, it detaches its handler and succeeds; until then it
 * stays Running.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable]
[Category("GameActions")]
public class WaitForWindowOpenNotification: TreeNode
{
	public WindowType WindowType;

	protected override void OnStart ()
	{
		MonoSingleton<WindowsPool>.Instance.CurrentWindow.Bind(HandleOpenWindow);
		SetState(NodeState.Running);
	}

	public override NodeState Tick (float deltaTime)
	{
		return State;
	}

	void HandleOpenWindow(BaseWindowController controller)
	{
		if (controller == null) {
			return;
		}
		if (controller.Type == WindowType)
		{
			MonoSingleton<WindowsPool>.Instance.CurrentWindow.Detach(HandleOpenWindow);
			SetState(NodeState.Succeed);
		}
	}
}
