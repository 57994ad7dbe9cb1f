/// <summary>
/// Hides the registered window of the configured type through the window pool. The node succeeds
/// when a controller exists and fails when none is registered; Tick just returns the state set in
/// OnStart.
/// </summary>
[System.Serializable]
public class CloseWindow : Behaviour.TreeNode
{
    public WindowType Type;
    protected override void OnStart()
    {
        SetState(Behaviour.NodeState.Running);

        var windowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(Type);
        if (windowController != null)
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(windowController);
            SetState(Behaviour.NodeState.Succeed);
        }
        else
        {
            SetState(Behaviour.NodeState.Failed);
        }
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
