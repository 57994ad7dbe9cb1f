/// <summary>
/// Waits until the window pool's current window has type WindowsType, then unsubscribes and
/// succeeds. OnStop removes the subscription as well, and both places do nothing when the pool
/// singleton does not exist.
/// </summary>
[System.Serializable]
public class WaitForWindow : Behaviour.TreeNode
{
    public WindowType WindowsType;

    protected override void OnStart()
    {
        if (MonoSingleton<WindowsPool>.Exists)
            MonoSingleton<WindowsPool>.Instance.CurrentWindow.Changed += CurrentWindowOnChanged;
    }

    private void CurrentWindowOnChanged()
    {
        // Only changes are observed, so a matching window that is already current at start does
        // not end the wait.
        if (MonoSingleton<WindowsPool>.Instance.CurrentWindow.Value.Type == WindowsType)
        {
            MonoSingleton<WindowsPool>.Instance.CurrentWindow.Changed -= CurrentWindowOnChanged;
            SetState(Behaviour.NodeState.Succeed);
        }
    }

    protected override void OnStop()
    {
        if (MonoSingleton<WindowsPool>.Exists)
            MonoSingleton<WindowsPool>.Instance.CurrentWindow.Changed -= CurrentWindowOnChanged;
    }

    public override Behaviour.NodeState Tick(float dt)
    {
        return State;
    }
}
