/// <summary>
/// Logs a warning when started and then reports success at once, so a tree running this node moves
/// on without waiting.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions/Trading")]
public class WaitForTradingCost : Behaviour.TreeNode
{
    public string BuildingKey;
    public string WeedKey;
    public int Cost;

    protected override void OnStart()
    {
        UnityEngine.Debug.LogWarning("WaitForTradingCost::OnStart() Implement me.");

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }
}
