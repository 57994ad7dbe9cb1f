/*
 * Tutorial rule that passes once the recon controller's WasMeetCopsGangs flag is set, or else when
 * Context evaluates the meeting trigger key as true; OnStart resolves the controller before Update
 * uses it.
 */
using GameRolesBehaviourSystem;

public class FirstCopsGangMeetingRule : BaseTutorialRule
{
    private bool _success;
    private ReconController _recon;

    public override bool Update()
    {
        if (_recon.WasMeetCopsGangs.Value)
        {
            return true;
        }
        _success = Context.Evaluate<bool>("TutorialMeetingTrigerKey");
        return _success;
    }

    protected override void OnStart()
    {
        _recon = DependecyInjection.DependencyResolver<ReconController>.Resolve();
    }
}
