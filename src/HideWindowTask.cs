/// <summary>
/// Asks the window pool to hide windows of the configured type and then succeeds immediately,
/// without checking whether any were shown.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions")]
public class HideWindowTask : Behaviour.TreeNode
{
    public WindowType WindowType;

    protected override void OnStart()
    {
        MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(WindowType);
        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
