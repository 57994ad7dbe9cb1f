/*
 * Succeeds once the tutorial manager's passed scenes contain PassedSceneKey, and otherwise keeps
 * running while driving the "TutorialMeetingTrigerKey" context flag. OnStart resolves the recon
 * controller and tutorial manager and reads the flag; each tick retries any lookup that came back
 * null.
 */
using Behaviour;
using DependecyInjection;
using GameRolesBehaviourSystem;
using TutorialSystem;
using TutorialSystem.PersistantTasks;

[System.Serializable]
public class CanStartReconMeetingTask: TutorPersistantTask
{
    public string PassedSceneKey;

    [System.NonSerialized]
    private TutorialManager _tutorialManager;
    
    [System.NonSerialized]
    private ReconController _reconController;

    /// <summary>
    /// Local copy of the context flag, kept in step with every Context.Set.
    /// </summary>
    private bool _triggerState;
    
    protected override void OnStart()
    {
        _reconController = DependencyResolver<ReconController>.Resolve();
        _tutorialManager = Context.Evaluate<TutorialManager>("TutorialManager");
        _triggerState = Context.Evaluate<bool>("TutorialMeetingTrigerKey");
    }

    public override NodeState Tick(float deltaTime)
    {
        return CheckState();
    }

    private NodeState CheckState()
    {
        if (_tutorialManager == null)
        {
            _tutorialManager = Context.Evaluate<TutorialManager>("TutorialManager");
        }

        if (_reconController == null)
        {
            _reconController = DependencyResolver<ReconController>.Resolve();
        }
        
        // Fails the task only if a dependency is still missing after the retry.
        if (_tutorialManager == null || _reconController == null)
        {
            return NodeState.Failed;
        }

        var passed = _tutorialManager.PassedScenes.Contains(PassedSceneKey);

        if (passed)
        {
            return NodeState.Succeed;
        }

        // While the tutorial is not started and IsMeetCopsGangs is true, the flag alternates:
        // false, then true on one tick, then false on the next. Otherwise a true flag is cleared.
        if (!_tutorialManager.IsTutorialStarted && _reconController.IsMeetCopsGangs.Value && !_triggerState)
        {
            _triggerState = true;
            Context.Set("TutorialMeetingTrigerKey", true);
        }
        else if (_triggerState)
        {
            _triggerState = false;
            Context.Set("TutorialMeetingTrigerKey", false);
        }

        return NodeState.Running;
    }
}
