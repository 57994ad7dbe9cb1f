/// <summary>
/// Tells the registered window controller of the configured type to refresh its data, then succeeds
/// at once. The controller is fetched from the window pool on every start.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions")]
public class UpdateWindowUiData : Behaviour.TreeNode
{
    public WindowType WindowsType;

    [System.NonSerialized]
    private BaseWindowController windowController;

    protected override void OnStart()
    {
        windowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowsType);
        windowController.UpdateData();

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
