/*
 * Tutorial rule that passes once the recon controller's WasFirstTimeFinishRecon flag is true:
 * OnStart checks the flag at once and otherwise listens for changes, while Update only reports the
 * cached result.
 */
using GameRolesBehaviourSystem;

public class FirstTimeFinishReconRule : BaseTutorialRule
{
    private bool _success;
    private ReconController _recon;

    public override bool Update()
    {
        return _success;
    }

    protected override void OnStart()
    {
        _recon = DependecyInjection.DependencyResolver<ReconController>.Resolve();

        if (_recon.WasFirstTimeFinishRecon.Value)
        {
            _success = true;
            return;
        }
        else
        {
            _recon.WasFirstTimeFinishRecon.ValueChanged += Recon_WasFirstTimeFinishRecon_ValueChanged;
            _success = false;
            return;
        }
    }

    private void Recon_WasFirstTimeFinishRecon_ValueChanged(bool res)
    {
        if (res)
        {
            _recon.WasFirstTimeFinishRecon.ValueChanged -= Recon_WasFirstTimeFinishRecon_ValueChanged;
            _success = true;
            return;
        }
    }

    protected override void OnStop()
    {
        _recon.WasFirstTimeFinishRecon.ValueChanged -= Recon_WasFirstTimeFinishRecon_ValueChanged;
    }
}
