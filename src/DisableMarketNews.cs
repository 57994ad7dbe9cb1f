/// <summary>
/// Resumes the game's banners when Enabled is true and pauses them otherwise, then succeeds at
/// once; Tick only reports that state.
/// </summary>
[System.Serializable]
public class DisableMarketNews : Behaviour.TreeNode
{
    public bool Enabled;

    protected override void OnStart()
    {
        if (Enabled)
        {
            Game.Controller.Banners.Resume();
        }
        else
        {
            Game.Controller.Banners.Pause();
        }

        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float dt)
    {
        return State;
    }
}
